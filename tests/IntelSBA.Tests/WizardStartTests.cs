using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Xunit;

namespace IntelSBA.Tests
{
    /// <summary>
    /// The wizard's start (App) as far as Mono can follow it. Mono cannot load a page type (their
    /// base, ConfigurationWizardViewModelBase, holds BitmapImage fields: PresentationCore), so MEF
    /// cannot compose the pages here. What the composition finds is read from the compiled ValraDex
    /// instead: the [Feature] exports, the Name each page's constructor sets and FeaturesList as
    /// FeatureViewModel's static constructor fills it (the texts from Resources_Wizard, which loads).
    /// System.Reflection.Metadata comes with the test SDK (Microsoft.TestPlatform.ObjectModel).
    /// The /import refusal (ExtractSetupToTempFolder on that base, with WPF's StartupEventArgs) cannot run here.
    /// </summary>
    public class WizardStartTests
    {
        private static readonly Dictionary<short, OpCode> OpCodesByValue =
            typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        [Fact]
        public void TheShellGetsEveryPageOfFeaturesListThatExistsInItsOrder()
        {
            using (var pe = new PEReader(File.OpenRead(typeof(Resources_Wizard).Assembly.Location)))
            {
                MetadataReader md = pe.GetMetadataReader();
                Func<TypeDefinitionHandle, string> name = h => md.GetString(md.GetTypeDefinition(h).Name);
                TypeDefinitionHandle feature = md.TypeDefinitions.Single(h => name(h) == "FeatureViewModel");
                List<string> featuresList = Texts(Members(pe, md, feature, ".cctor").TakeWhile(m => m != "FeatureViewModel.FeaturesList")).ToList();

                var pages = new Dictionary<string, string>(); // page type -> the Name its constructor sets
                var exported = new List<string>();
                foreach (TypeDefinitionHandle h in md.TypeDefinitions)
                {
                    TypeDefinition type = md.GetTypeDefinition(h);
                    if (type.GetCustomAttributes().Select(a => md.GetCustomAttribute(a).Constructor).Any(c =>
                        c.Kind == HandleKind.MethodDefinition && name(md.GetMethodDefinition((MethodDefinitionHandle)c).GetDeclaringType()) == "FeatureAttribute"))
                    {
                        exported.Add(name(h));
                    }
                    EntityHandle b = type.BaseType;
                    while (!b.IsNil && b.Kind == HandleKind.TypeDefinition && (TypeDefinitionHandle)b != feature)
                    {
                        b = md.GetTypeDefinition((TypeDefinitionHandle)b).BaseType;
                    }
                    List<string> ctor = !b.IsNil && b.Kind == HandleKind.TypeDefinition ? Members(pe, md, h, ".ctor").ToList() : new List<string>();
                    int setName = ctor.IndexOf("FeatureViewModel.set_Name");
                    if (setName > 0)
                    {
                        pages[name(h)] = Texts(ctor.Take(setName)).Last();
                    }
                }

                // Every page that exists is exported to the shell's [ImportMany], and nothing else is.
                Assert.NotEmpty(pages);
                Assert.Equal(pages.Keys.OrderBy(n => n), exported.OrderBy(n => n));
                // A Name outside FeaturesList would throw in the page's constructor (SortOrder < 0) and
                // fail the whole composition; the shell sorts by FeaturesList.IndexOf(Name), one page a step.
                Assert.All(pages, p => Assert.Contains(p.Value, featuresList));
                Assert.Equal(featuresList.Where(pages.ContainsValue), pages.Values.OrderBy(featuresList.IndexOf));
            }
        }

        // The texts of the Resources_Wizard properties read in these members, in order.
        private static IEnumerable<string> Texts(IEnumerable<string> members)
        {
            return members.Where(m => m.StartsWith("Resources_Wizard.get_"))
                .Select(m => (string)typeof(Resources_Wizard).GetProperty(m.Substring(21)).GetValue(null));
        }

        // "Type.Member" of each method or field of ValraDex that the named methods of a type use, in order.
        private static IEnumerable<string> Members(PEReader pe, MetadataReader md, TypeDefinitionHandle type, string method)
        {
            foreach (MethodDefinition m in md.GetTypeDefinition(type).GetMethods().Select(md.GetMethodDefinition)
                .Where(m => md.GetString(m.Name) == method && m.RelativeVirtualAddress != 0))
            {
                BlobReader il = pe.GetMethodBody(m.RelativeVirtualAddress).GetILReader();
                while (il.RemainingBytes > 0)
                {
                    byte first = il.ReadByte();
                    OpCode op = OpCodesByValue[first == 0xFE ? unchecked((short)(0xFE00 | il.ReadByte())) : first];
                    switch (op.OperandType)
                    {
                        case OperandType.InlineNone: break;
                        case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: il.ReadByte(); break;
                        case OperandType.InlineVar: il.ReadInt16(); break;
                        case OperandType.InlineI8: case OperandType.InlineR: il.ReadInt64(); break;
                        case OperandType.InlineSwitch: il.ReadBytes(4 * il.ReadInt32()); break;
                        default:
                            int token = il.ReadInt32();
                            EntityHandle h = op.OperandType == OperandType.InlineMethod || op.OperandType == OperandType.InlineField ? MetadataTokens.EntityHandle(token) : default(EntityHandle);
                            if (h.Kind == HandleKind.MethodDefinition)
                            {
                                MethodDefinition called = md.GetMethodDefinition((MethodDefinitionHandle)h);
                                yield return md.GetString(md.GetTypeDefinition(called.GetDeclaringType()).Name) + "." + md.GetString(called.Name);
                            }
                            else if (h.Kind == HandleKind.FieldDefinition)
                            {
                                FieldDefinition field = md.GetFieldDefinition((FieldDefinitionHandle)h);
                                yield return md.GetString(md.GetTypeDefinition(field.GetDeclaringType()).Name) + "." + md.GetString(field.Name);
                            }
                            break;
                    }
                }
            }
        }
    }
}
