namespace Suite.Tests.Translation
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Xunit;
    using Translation = ALVORIA.CrmDataProvider.Translation.Translation;

    public class TranslationTests
    {
        private static string LanguageFolder(string fileName, string rows)
        {
            string folder = Path.Combine(Path.GetTempPath(), "suite-lang-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), "<DSLanguage>" + rows + "</DSLanguage>");
            return folder;
        }

        private static string Row(string name, string text)
        {
            return "<translation><name>" + name + "</name><transtext>" + text + "</transtext></translation>";
        }

        [Fact]
        public void TranslateControls_SetsTheTextsOfNestedControlsByName()
        {
            string language = "t" + Guid.NewGuid().ToString("N");
            string folder = LanguageFolder(language + ".xml", Row("lblName", "Nom") + Row("btnOk", "Valider"));
            using (var form = new Form())
            {
                var panel = new Panel();
                panel.Controls.Add(new Label { Name = "lblName", Text = "Name" });
                form.Controls.Add(panel);
                form.Controls.Add(new Button { Name = "btnOk", Text = "OK" });
                form.Controls.Add(new Label { Name = "lblOther", Text = "Other" });

                Translation.LoadLanguage(language, folder).TranslateControls(form);

                Assert.Equal("Nom", panel.Controls["lblName"].Text);
                Assert.Equal("Valider", form.Controls["btnOk"].Text);
                Assert.Equal("Other", form.Controls["lblOther"].Text);
            }
        }

        [Fact]
        public void TranslateString_MissingLanguageFileFallsBackToNl()
        {
            string folder = LanguageFolder("nl.xml", Row("msgSaved", @"Opgeslagen\nKlaar"));
            var translation = Translation.LoadLanguage("t" + Guid.NewGuid().ToString("N"), folder);

            Assert.Equal("Opgeslagen\nKlaar", translation.TranslateString("msgSaved", "Saved"));
        }
    }
}
