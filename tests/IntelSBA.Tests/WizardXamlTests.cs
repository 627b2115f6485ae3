/*
 * Checks the wizard's XAML against the compiled view models without loading their types. A
 * Metadata instance reads every .dll and .exe beside the test assembly through
 * System.Reflection.Metadata, and Roots holds the parsed root of each XAML file under Views.
 * ViewModelsOfViews maps each view's x:Class to its possible view model names. ContextsOf and Walk
 * then give each element its data context, and BindingProperty takes the first path segment of a
 * {Binding}, which must be a public readable property of that type or one of its bases. The second
 * test checks that each Feature-marked page type has a DataTemplate and that each pack URI in the
 * C# sources names an existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace IntelSBA.Tests
{
    /// <summary>
    /// The wizard's screens, read without WPF: the XAML files of 007's Views from the source tree, the
    /// view models from the built assemblies' metadata (their types cannot be loaded under Mono). A view's
    /// view model is the DataType of the DataTemplate it stands in, else the one named after it
    /// (Views.X.YView: ViewModels.X.YViewModel), for windows the code creates.
    /// </summary>
    public class WizardXamlTests
    {
        /// <summary>
        /// The XAML language namespace, used to read x:Class.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// The source tree is found from this file's compile-time path, so the sources must still
        /// be at that place when the tests run.
        /// </summary>
        private static readonly string Src = Path.Combine(RepoRoot(), "src", "Intel.SBA.UI.ConfigurationWizard");
        /// <summary>
        /// CodeBase is read so the scanned folder holds the built binaries next to the test
        /// assembly.
        /// </summary>
        private static readonly Metadata Meta = new Metadata(Path.GetDirectoryName(new Uri(typeof(WizardXamlTests).Assembly.CodeBase).LocalPath));
        /// <summary>
        /// Keyed by full file path. The statics are built once and shared by both tests.
        /// </summary>
        private static readonly Dictionary<string, XElement> Roots = Directory
            .GetFiles(Path.Combine(Src, "Views"), "*.xaml", SearchOption.AllDirectories)
            .Where(f => !f.Contains(Path.DirectorySeparatorChar + "AppUp" + Path.DirectorySeparatorChar)) // out of the build
            .ToDictionary(f => f, f => XDocument.Load(f).Root);

        [Fact]
        public void EveryBindingNamesAPropertyOfItsViewModel()
        {
            Dictionary<string, HashSet<string>> viewModels = ViewModelsOfViews();
            var errors = new List<string>();
            int bindings = 0;
            foreach (XElement root in Roots.Values)
            {
                // A view shown with several view models is checked against each one in turn.
                foreach (string context in ContextsOf(root, viewModels))
                {
                    foreach (Tuple<string, XElement> item in Walk(root, context))
                    {
                        foreach (XAttribute attribute in item.Item2.Attributes())
                        {
                            string property = BindingProperty(attribute.Value);
                            if (property == null) continue;
                            bindings++;
                            // A null context means no view model could be found for this element.
                            if (item.Item1 == null)
                                errors.Add((string)root.Attribute(Xaml + "Class") + ": {Binding " + property + "} has no view model");
                            else if (!Meta.PublicProperties(item.Item1).Contains(property))
                                errors.Add((string)root.Attribute(Xaml + "Class") + ": " + item.Item1 + " has no public " + property);
                        }
                    }
                }
            }
            Assert.True(errors.Count == 0, string.Join(Environment.NewLine, errors));
            // The lower bound makes the test fail if the parsing stops finding bindings.
            Assert.True(bindings > 150, bindings + " bindings");
        }

        [Fact]
        public void EveryPageHasADataTemplateAndEveryPackUriItsImage()
        {
            // A page is any top-level type carrying the wizard's Feature attribute.
            List<string> pages = Meta.TypesWith("Intel.SBA.UI.ConfigurationWizard.Internal.FeatureAttribute").ToList();
            // Only top-level DataTemplates of ApplicationDictionary.xaml count, each named by its
            // resolved DataType.
            var templated = new HashSet<string>(Roots.Where(r => Path.GetFileName(r.Key) == "ApplicationDictionary.xaml")
                .SelectMany(r => r.Value.Elements().Where(e => e.Name.LocalName == "DataTemplate"))
                .Select(e => TypeOf(e, (string)e.Attribute("DataType"))));
            Assert.True(pages.Count >= 13, string.Join(", ", pages));
            // Comparing with an empty array makes a failure list the pages that have no template.
            Assert.Equal(new string[0], pages.Where(p => !templated.Contains(p)));

            // Each pack URI path is taken relative to the project folder; generated files under
            // obj are skipped.
            var missing = Directory.GetFiles(Src, "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar)) // generated code
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "/ValraDex;component/([^\"]+)").Cast<Match>())
                .Select(m => m.Groups[1].Value).Where(p => !File.Exists(Path.Combine(Src, p))).ToList();
            Assert.Equal(new string[0], missing);
        }

        /// <summary>Each view (by x:Class) with the view models it is shown with.</summary>
        private static Dictionary<string, HashSet<string>> ViewModelsOfViews()
        {
            // Resource dictionaries have no view of their own. A view root without x:Class would
            // give a null key, which ToDictionary rejects.
            var result = Roots.Values.Where(r => r.Name.LocalName != "ResourceDictionary")
                .ToDictionary(r => (string)r.Attribute(Xaml + "Class"), r => new HashSet<string>());
            // These are all CLR-typed elements in any XAML. A view used inside another view gets
            // its view model from there instead of by name.
            var used = new HashSet<string>(Roots.Values.SelectMany(r => r.Descendants()).Select(ClrType).Where(t => t != null));
            foreach (KeyValuePair<string, HashSet<string>> view in result.Where(v => !used.Contains(v.Key)))
            {
                // For example A.Views.Apps.AppsView becomes A.ViewModels.Apps.AppsViewModel, which
                // is used only if that type exists.
                string named = view.Key.Replace(".Views.", ".ViewModels.") + "Model";
                if (Meta.Has(named)) view.Value.Add(named);
            }
            // Each pass passes contexts down one more level of nesting, so three passes cover
            // views nested three deep.
            for (int pass = 0; pass < 3; pass++) // a view inside a view takes the outer one's view model
                foreach (XElement root in Roots.Values)
                    foreach (string context in ContextsOf(root, result).ToList())
                        foreach (Tuple<string, XElement> item in Walk(root, context))
                        {
                            string type = ClrType(item.Item2);
                            if (item.Item1 != null && type != null && result.ContainsKey(type)) result[type].Add(item.Item1);
                        }
            return result;
        }

        private static IEnumerable<string> ContextsOf(XElement root, Dictionary<string, HashSet<string>> viewModels)
        {
            HashSet<string> set;
            // A view with no known view model gets one null context. Walk still runs, so typed
            // DataTemplates inside it are checked, and bindings outside them are reported.
            return viewModels.TryGetValue((string)root.Attribute(Xaml + "Class") ?? "", out set) && set.Count > 0 ? set : new HashSet<string> { null };
        }

        /// <summary>Every element with the view model its bindings read: a DataTemplate switches to its DataType.</summary>
        private static IEnumerable<Tuple<string, XElement>> Walk(XElement element, string context)
        {
            // A DataTemplate without a DataType resets the context to null for its subtree.
            if (element.Name.LocalName == "DataTemplate")
            {
                string dataType = (string)element.Attribute("DataType");
                context = dataType == null ? null : TypeOf(element, dataType);
            }
            // The walk is pre-order, and each child inherits the context in force at its parent.
            yield return Tuple.Create(context, element);
            foreach (XElement child in element.Elements())
                foreach (Tuple<string, XElement> item in Walk(child, context))
                    yield return item;
        }

        /// <summary>The first property a {Binding} reads from the DataContext; null for other values and sources.</summary>
        private static string BindingProperty(string value)
        {
            // The value must begin with "{Binding" followed by a space or "}", so other markup
            // extensions are skipped.
            if (!Regex.IsMatch(value, @"^\{Binding[\s}]")) return null;
            // The code strips the 8-character "{Binding" prefix and the final "}".
            string inner = value.Substring(8, value.Length - 9);
            // Bindings to another element or source do not read the DataContext.
            if (Regex.IsMatch(inner, @"\b(ElementName|RelativeSource|Source)\s*=")) return null;
            // The split skips commas inside nested braces. A Path= argument, or the first
            // positional argument, gives the path; for example, " Path=Items[0].Name, Mode=TwoWay"
            // yields "Items[0].Name".
            string path = Regex.Split(inner, @",(?![^{]*\})").Select(a => a.Trim())
                .Select(a => a.StartsWith("Path=") ? a.Substring(5) : a.Contains("=") ? null : a).FirstOrDefault(a => a != null);
            // Only the first segment is checked ("Items" in the example). An empty path, as in
            // "{Binding}", or "." means the whole context, so there is nothing to check.
            return string.IsNullOrEmpty(path) || path == "." ? null : path.Split('.', '[')[0].Trim();
        }

        private static string TypeOf(XElement scope, string xType)
        {
            // Only the {x:Type prefix:Name} form is recognised. The prefix is resolved in the
            // scope of the element it appears on.
            Match m = Regex.Match(xType, @"\{x:Type\s+(\w+):(\w+)\s*\}");
            return m.Success ? ClrNamespace(scope.GetNamespaceOfPrefix(m.Groups[1].Value).NamespaceName) + "." + m.Groups[2].Value : null;
        }

        private static string ClrType(XElement element)
        {
            // Elements in XML namespaces that are not clr-namespace, such as WPF's own, give null.
            string ns = ClrNamespace(element.Name.NamespaceName);
            return ns == null ? null : ns + "." + element.Name.LocalName;
        }

        private static string ClrNamespace(string xmlns)
        {
            // "clr-namespace:" is 14 characters, and the ";assembly=…" part is dropped, so
            // "clr-namespace:A.B;assembly=C" gives "A.B".
            return xmlns.StartsWith("clr-namespace:") ? xmlns.Substring(14).Split(';')[0] : null;
        }

        private static string RepoRoot([CallerFilePath] string path = "")
        {
            // Two levels up from this file's folder is the repository root.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
        }

        /// <summary>Types, their public properties (with inherited ones) and attributes, read from the assemblies' metadata.</summary>
        private sealed class Metadata
        {
            /// <summary>
            /// The PE readers are kept alive because each MetadataReader reads from its reader's
            /// image memory.
            /// </summary>
            private readonly List<PEReader> _images = new List<PEReader>();
            private readonly Dictionary<string, Tuple<MetadataReader, TypeDefinition>> _types = new Dictionary<string, Tuple<MetadataReader, TypeDefinition>>();

            public Metadata(string folder)
            {
                foreach (string file in Directory.GetFiles(folder).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                {
                    // The whole file is read into memory when the reader is created.
                    var image = new PEReader(File.OpenRead(file), PEStreamOptions.PrefetchEntireImage);
                    if (!image.HasMetadata) continue;
                    _images.Add(image);
                    MetadataReader reader = image.GetMetadataReader();
                    foreach (TypeDefinitionHandle handle in reader.TypeDefinitions)
                    {
                        string name = Name(reader, handle);
                        // Only top-level types are indexed. When two assemblies define the same
                        // name, the first file read wins.
                        if (reader.GetTypeDefinition(handle).GetDeclaringType().IsNil && !_types.ContainsKey(name))
                            _types[name] = Tuple.Create(reader, reader.GetTypeDefinition(handle));
                    }
                }
            }

            public bool Has(string type)
            {
                return _types.ContainsKey(type);
            }

            /// <summary>
            /// This walks up the base chain until it reaches a type outside these assemblies or one
            /// with no base. Only properties with a public getter count.
            /// </summary>
            public HashSet<string> PublicProperties(string type)
            {
                var result = new HashSet<string>();
                Tuple<MetadataReader, TypeDefinition> entry;
                while (type != null && _types.TryGetValue(type, out entry))
                {
                    MetadataReader reader = entry.Item1;
                    foreach (PropertyDefinitionHandle handle in entry.Item2.GetProperties())
                    {
                        PropertyDefinition property = reader.GetPropertyDefinition(handle);
                        MethodDefinitionHandle getter = property.GetAccessors().Getter;
                        if (!getter.IsNil && (reader.GetMethodDefinition(getter).Attributes & MethodAttributes.MemberAccessMask) == MethodAttributes.Public)
                            result.Add(reader.GetString(property.Name));
                    }
                    // A generic base gets its definition's name, with the backtick arity, through
                    // the TypeSpecification case of Name.
                    type = entry.Item2.BaseType.IsNil ? null : Name(reader, entry.Item2.BaseType);
                }
                return result;
            }

            public IEnumerable<string> TypesWith(string attribute)
            {
                // Attributes are matched by the full name of the attribute type.
                return _types.Where(t => t.Value.Item2.GetCustomAttributes().Any(h => AttributeType(t.Value.Item1, h) == attribute)).Select(t => t.Key);
            }

            private static string AttributeType(MetadataReader reader, CustomAttributeHandle handle)
            {
                // The constructor is a MethodDefinition when the attribute type is declared in the
                // same assembly, and otherwise a MemberReference whose parent is the type.
                EntityHandle constructor = reader.GetCustomAttribute(handle).Constructor;
                return constructor.Kind == HandleKind.MethodDefinition
                    ? Name(reader, reader.GetMethodDefinition((MethodDefinitionHandle)constructor).GetDeclaringType())
                    : Name(reader, reader.GetMemberReference((MemberReferenceHandle)constructor).Parent);
            }

            private static string Name(MetadataReader reader, EntityHandle handle)
            {
                switch (handle.Kind)
                {
                    case HandleKind.TypeDefinition:
                        TypeDefinition definition = reader.GetTypeDefinition((TypeDefinitionHandle)handle);
                        return Join(reader, definition.Namespace, definition.Name);
                    case HandleKind.TypeReference:
                        TypeReference reference = reader.GetTypeReference((TypeReferenceHandle)handle);
                        return Join(reader, reference.Namespace, reference.Name);
                    // The code skips the GENERICINST code and the CLASS/VALUETYPE code, then reads
                    // the handle of the generic definition.
                    case HandleKind.TypeSpecification: // a generic base: GENERICINST CLASS <type> <arguments>
                        BlobReader blob = reader.GetBlobReader(reader.GetTypeSpecification((TypeSpecificationHandle)handle).Signature);
                        blob.ReadSignatureTypeCode();
                        blob.ReadSignatureTypeCode();
                        return Name(reader, blob.ReadTypeHandle());
                    default:
                        return null;
                }
            }

            private static string Join(MetadataReader reader, StringHandle ns, StringHandle name)
            {
                // A type in the global namespace is named without a leading dot.
                return ns.IsNil || reader.GetString(ns).Length == 0 ? reader.GetString(name) : reader.GetString(ns) + "." + reader.GetString(name);
            }
        }
    }
}
