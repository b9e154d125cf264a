using DevExpress.XtraEditors;
using System.ComponentModel;

namespace GalneLor {

    /// <summary>
    /// This control extends the standard TextEdit control.
    /// The control allows to set the input language of the control once it gets the focus.
    /// </summary>
    public class TextEditZALRORIO : TextEdit {
        
        #region Enums

        /// <summary>
        /// Enum for input language
        /// </summary>
        public enum eInputLangauge {
            English,    // 0
            Hebrew      // 1
        }

        #endregion

        #region Class Variables

        private System.ComponentModel.IContainer components = null;
        private eInputLangauge m_inputLangauge = eInputLangauge.English;

        #endregion

        #region C'Tor

        /// <summary>
        /// TextEditZALRORIO C'tor
        /// </summary>
        public TextEditZALRORIO() {

            this.Enter += new System.EventHandler(OnEnterEvent);
        }

        #endregion

        #region Clas Events

        /// <summary>
        /// Triggers once the Text Box gets the focus.
        /// The event sets the value according to the current value of InputLangauge property.
        /// </summary>
        private void OnEnterEvent( object sender, System.EventArgs e ) {

            switch ( m_inputLangauge ) {
                case eInputLangauge.Hebrew:
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(new System.Globalization.CultureInfo("he-IL"));
                    break;
                case eInputLangauge.English:
                default:
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(new System.Globalization.CultureInfo("en-US"));
                    break;
            }
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Sets InputLangauge for the TextBox
        /// </summary>
        [DisplayName("InputLangauge")]
        [Category("stackoverflow.com")]
        [Description("Sets Input Langauge")]
        public eInputLangauge InputLangauge {
            get { return m_inputLangauge; }
            set { m_inputLangauge = value; }
        }

        #endregion

        #region Designer

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
