using System.ComponentModel;
using System.Windows.Media;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.AccentColor {
    /// <summary>
    /// AccentColorViewModel Description:
    /// ----------------------------
    /// - AccentColorViewModel is a class, extends FeatureViewModel class, inplements ILoadableModel Interface
    /// - The class intologetes with the accent color section
    /// </summary>
    [Feature]
	class AccentColorViewModel : FeatureViewModel, ILoadableModel {
		#region Properties
        public Color AccentColor
        {
			get 
			{
				return _accentColor;
			}
			set 
			{
				_accentColor = value;

                NotifyPropertyChanged("AccentColor");
			}
		}

        /// <summary>
        /// This property will response for the chunk of the "show" "do not show" option
        /// in case that the product name was not change, hide the accent color
        /// </summary>
        public bool NoProductNameChange
        {
            get
            {
                // A product name that is empty or only whitespace counts as unchanged, and the
                // accent colour editor is then hidden.
                return StringUtils.IsTrimmedStringNullOrEmpty(UiSettingsData.ProductName);
            }
        }

        /// <summary>
        /// If the product name was change there is an option to do not show
        /// this section
        /// </summary>
        public bool ShowAccentColorEditor
        {
            get
            {
                return !NoProductNameChange;
            }
        }




        /// <summary>
        /// Indiction for the light ui
        /// In this case the color should be effect from the accent color
        /// </summary>
        public bool IsProductNameChangedAndLightUi
        {
            get
            {
                return (UiSettingsData.BackgroundColor == BackgroundColorTheme.Light);
            }
        }

        /// <summary>
        /// Indiction for the dark ui
        /// In this case we should not show the change of the accent color
        /// </summary>
        public bool IsProductNameChangedAndDarkUi
        {
            get
            {
                return (UiSettingsData.BackgroundColor == BackgroundColorTheme.Dark);
            }
        }

        public bool IsClovertrail
        {
            get
            {
                return PlatformFeatureManager.Instance.MyPlatform == Platform.CloverTrail;
            }
        }

        public bool IsNotClovertrail
        {
            get
            {
                return !IsClovertrail;
            }
        }
        #endregion Properties
		
		#region Public Methods
		#region Constructors
        /// <summary>
        /// Constructor of the class
        /// </summary>
        public AccentColorViewModel()
		{
            // Setting Name also sets SortOrder, so this string must be one of the entries in
            // FeaturesList.
            this.Name = Resources_Wizard.AccentColorViewModel_ACCENT_COLOR;
            // With only the Oem flag, this step is available only when CurrentProduct is exactly
            // Oem.
            this.AvailableEdition = Product.Oem;
            
            // Register the Validation event
            this.Validation += AccentColorViewModelValidation;
		}
		#endregion Constructors
		#endregion Public Methods
		
		#region Private Methods
        /// <summary>
        /// Validate the control propertirs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AccentColorViewModelValidation(object sender, CancelEventArgs e)
        {
            // Validate that an accent color was chosen and that it is not the default one. If not, show warn and return false.
            e.Cancel = !ValidateAccentColor();

            if (!e.Cancel)
            {
                // If the validation passed - copy all data to the ui setting object
                if (ShowAccentColorEditor)
                {
                    // The colour is copied into the settings only while the editor is shown. When
                    // it is hidden, whatever accent colour was already stored stays as it is.
                    ConfigurationWizardViewModelBase.UiSettingsData.AccentColor = new Common.Configuration.AccentColor
                        {
                            R = AccentColor.R,
                            G = AccentColor.G,
                            B = AccentColor.B
                        };
                }
            }
        }

        /// <summary>
        /// This method validates the accent color.
        /// If no color was chosen or it is the default accent color, it will show warning message and will return false.
        /// </summary>
        /// <returns></returns>
        private bool ValidateAccentColor()
        {
            // With the editor hidden, validation always passes and no colour is checked.
            if (ShowAccentColorEditor == true)
            {
                // A colour whose four channels are all zero is taken to mean that no colour was
                // chosen yet, because the backing field is never assigned before Load or the
                // picker sets it.
                if (AccentColor.A == 0 && AccentColor.R == 0 && AccentColor.G == 0 && AccentColor.B == 0)
                {
                    MessageBoxView.WizardWarn(Resources_Wizard.MissingAccentColor);
                    return false;
                }

                // This specific RGB value is rejected whatever its alpha value is, because only R,
                // G and B are compared.
                if (AccentColor.R == 8 && AccentColor.G == 96 && AccentColor.B == 168)
                {
                    MessageBoxView.WizardWarn(Resources_Wizard.AccentColorIsIntelError);
                    return false;
                }
            }

            return true;
        }

        #endregion Private Methods
		
		#region Data Members
        /// <summary>
        /// The color of the accent color
        /// </summary>
        private Color _accentColor;
		#endregion Data Members

        public void Load()
        {
            // When no accent colour has been saved, the property keeps its all-zero value, so
            // validation will warn until the user picks a colour.
            if (UiSettingsData.AccentColor != null)
            {
                this.AccentColor = Color.FromRgb(UiSettingsData.AccentColor.R, UiSettingsData.AccentColor.G,UiSettingsData.AccentColor.B);
            }
        }
    }
}
