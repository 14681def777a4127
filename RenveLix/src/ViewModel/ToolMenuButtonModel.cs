using System.Windows.Input;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// One toolbar button: its picture (PicNane.png), its tip, whether it shows, and what a click
    /// does.
    /// </summary>
    public class ToolMenuButtonModel
    {
        public ToolMenuButtonModel(string picName, string toolTip, bool enable)
        {
            PicNane = picName;
            ToolTip = toolTip;
            Enable = enable;
        }

        public string PicNane { get; set; }

        public string ToolTip { get; set; }

        public bool Enable { get; set; }

        public virtual void MenuButtonUp_Do(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Does what a click on the button does.
        /// </summary>
        public void Execute()
        {
            MenuButtonUp_Do(this, null);
        }
    }
}
