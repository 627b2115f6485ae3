namespace Intel.SBA.Common.UI.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Intel.SBA.Common.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} has new alerts. Click to open them..
        /// </summary>
        public static string ToastGeneralMessage_toastTablet {
            get {
                return ResourceManager.GetString("ToastGeneralMessage_toastTablet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The image is too big..
        /// </summary>
        public static string Image_size_too_big {
            get {
                return ResourceManager.GetString("Image_size_too_big", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  - powered by SBA.
        /// </summary>
        public static string SetupCompleteViewModel_Powered_by_Intel_Small_Business {
            get {
                return ResourceManager.GetString("SetupCompleteViewModel_Powered_by_Intel_Small_Business", resourceCulture);
            }
        }
    }
}
