namespace RenveLix.Controls
{
    /// <summary>
    /// AddressGridViewWithoutGroup_PN.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddressGridViewWithoutGroup_PN
    {
        /// <summary>
        /// Unlike the CC-Link grid, this code-behind has no format selection handlers.
        /// </summary>
        public AddressGridViewWithoutGroup_PN()
        {
            this.InitializeComponent();
        }
    }
}
