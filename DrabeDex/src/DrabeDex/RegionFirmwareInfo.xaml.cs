/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for RegionFirmwareInfo.xaml
    /// </summary>
    public partial class RegionFirmwareInfo : UserControl
    {
        public RegionFirmwareInfo()
        {
            InitializeComponent();
        }
    }
}
