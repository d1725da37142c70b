using System.Windows.Controls;

namespace DongleUpgrade
{
    /// <summary>
    /// Loader-mode panel: its button starts DongleUpgradeControl.LoaderUpGrade, wired by
    /// DongleUpgradeViewMode.
    /// </summary>
    public partial class UpgradeLoader : UserControl
    {
        public UpgradeLoader()
        {
            InitializeComponent();
        }
    }
}
