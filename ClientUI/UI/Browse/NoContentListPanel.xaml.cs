/*
 * Code-behind for the placeholder panel shown when a list has no items; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Client.UI.Browse
{
    /// <summary>
    /// NoContentListPanel.xaml の相互作用ロジック（表示する項目が無い場合の画面）
    /// </summary>
    public partial class NoContentListPanel : UserControl
    {
        public NoContentListPanel()
        {
            InitializeComponent();
        }
    }
}
