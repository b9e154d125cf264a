/*
 * Builds a small window with two labelled TextEditZALRORIO boxes, the first set to Hebrew input
 * and the second to English, and runs it as the application's main form until it is closed.
 */
using System.Windows.Forms;
using GalneLor;

namespace InputLanguageForm {

    /// <summary>
    /// A form with two TextEditZALRORIO boxes: one types in Hebrew, one in English.
    /// </summary>
    static class Program {

        /// <summary>
        /// Puts the label at the left and the edit box beside it, both on the row given by top.
        /// </summary>
        static void AddBox( Form form, string label, TextEditZALRORIO.eInputLangauge inputLangauge, int top ) {

            form.Controls.Add( new Label { Text = label, Left = 10, Top = top, Width = 80 } );
            form.Controls.Add( new TextEditZALRORIO { InputLangauge = inputLangauge, Left = 100, Top = top, Width = 180 } );
        }

        static void Main() {

            Form form = new Form { Text = "TextEditZALRORIO", Width = 320, Height = 120 };
            AddBox( form, "Hebrew", TextEditZALRORIO.eInputLangauge.Hebrew, 10 );
            AddBox( form, "English", TextEditZALRORIO.eInputLangauge.English, 40 );
            Application.Run( form );
        }
    }
}
