/*
 * Code-behind for an offline variant of the data tree. A text box's binding is committed on
 * mouse-up, and every tree item takes focus on mouse-up. Arrow keys then move the selection only
 * among the bits of a row that has exactly eight children. Down, Up and Right step forward and
 * Left steps back, wrapping at both ends.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RenveLix.Model;

namespace RenveLix.View {
    /// <summary>
    /// DataTreeGridViewOffLine.xaml 的交互逻辑
    /// </summary>
    public partial class DataTreeGridViewOffLine : UserControl {
        public DataTreeGridViewOffLine() {
            InitializeComponent();
        }

        /// <summary>
        /// Writes the current Text to its bound source immediately; Text must be data-bound.
        /// </summary>
        private void TextBoxRightButtonUp(object sender, MouseButtonEventArgs e) {
            if (sender is TextBox) {
                TextBox tb = sender as TextBox;
                BindingExpression be = tb.GetBindingExpression(TextBox.TextProperty);
                be.UpdateSource();
            }
        }

        //使TreeViewItem得到焦点，方便进行上下左右键盘操作
        private void TreeViewItemRightButtonUp(object sender, MouseButtonEventArgs e) {
            // Unlike DataTreeGridView, focus is given to any tree item, whatever the selection
            // state of its bits.
            if (sender is TreeViewItem) {
                TreeViewItem childNode = sender as TreeViewItem;
                childNode.Focus();
            }
        }

        private void TreeViewItem_PreviewKeyDown(object sender, KeyEventArgs e) {
            if ((e.Key == Key.Down) || (e.Key == Key.Up) || (e.Key == Key.Right)) {
                if (sender is TreeViewItem) {
                    TreeViewItem childNode = sender as TreeViewItem;
                    // Rows with any other number of children, and movement between top-level rows,
                    // get no custom navigation here.
                    if (childNode.Items.Count == 8) {
                        if (this.trvData.SelectedItem is BitDataItemObject) {
                            BitDataItemObject bdi = this.trvData.SelectedItem as BitDataItemObject;

                            int count = childNode.Items.Count;
                            // BitOffset serves as the child index; e.g. offset 7 becomes 8 and
                            // wraps to 0.
                            int selectedIndex = bdi.BitOffset;

                            if (selectedIndex >= 0)
                                selectedIndex++;
                            if (selectedIndex >= count)
                                selectedIndex = 0;
                            TreeViewItem nextSelectedItem = (TreeViewItem)childNode.ItemContainerGenerator.ContainerFromIndex(selectedIndex);
                            nextSelectedItem.IsSelected = true;
                            return;
                        }
                    }
                }
            } else if (e.Key == Key.Left) {
                if (sender is TreeViewItem) {
                    TreeViewItem childNode = sender as TreeViewItem;
                    if (childNode.Items.Count == 8) {
                        if (this.trvData.SelectedItem is BitDataItemObject) {
                            BitDataItemObject bdi = this.trvData.SelectedItem as BitDataItemObject;

                            int count = childNode.Items.Count;
                            int selectedIndex = bdi.BitOffset;

                            if (selectedIndex >= 0)
                                selectedIndex--;
                            // Stepping back from offset 0 wraps to the fixed last position 7,
                            // which relies on the eight-child check above.
                            if (selectedIndex < 0)
                                selectedIndex = 7;

                            TreeViewItem nextSelectedItem = (TreeViewItem)childNode.ItemContainerGenerator.ContainerFromIndex(selectedIndex);
                            nextSelectedItem.IsSelected = true;
                        }
                    }
                }
            }
        }
    }
}
