/*
 * Code-behind for a two-level data tree. Its top-level rows are DataItemObject entries, which may
 * hold BitDataItemObject children. Mouse-up handlers commit a text box's edit to its binding
 * source and give tree items keyboard focus, and the preview key handler then moves the selection
 * among siblings with wrap-around. Setting IsSelected on a container makes the TreeView raise
 * SelectedItemChanged. trvData_SelectedItemChanged then copies that choice into the IsSelect flags
 * of the collection held in trvData.DataContext, flagging the row or bit that matches by text and
 * clearing the rest. The key handler reads trvData.SelectedItem, so it relies on that selection
 * being current.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RenveLix.Model;

namespace RenveLix.View {
    /// <summary>
    /// DataTreeGridView.xaml 的交互逻辑
    /// </summary>
    public partial class DataTreeGridView : UserControl {
        public DataTreeGridView() {
            InitializeComponent();
        }

        /// <summary>
        /// Pushes the text box's current Text into its bound source at once, so an edit is
        /// committed on mouse-up instead of waiting for the binding's usual update trigger; Text
        /// must be data-bound.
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
            if (sender is TreeViewItem) {
                TreeViewItem childNode = sender as TreeViewItem;
                object o = childNode.DataContext;
                // A data row gets focus only when it has no bit children or none of them is
                // flagged IsSelect, so a row holding a flagged bit is left unfocused; a bit row
                // always gets focus.
                if (childNode.DataContext is DataItemObject) {
                    DataItemObject di = childNode.DataContext as DataItemObject;
                    if ((di.BitDataItem != null) && (di.BitDataItem.Count > 0)) {
                        bool isSelect = false;
                        for (int i = 0; i < di.BitDataItem.Count; i++) {
                            if (di.BitDataItem[i].IsSelect)
                                isSelect = true;
                        }

                        if (!isSelect) {
                            childNode.Focus();
                            return;
                        }
                    } else {
                        childNode.Focus();
                        return;
                    }
                } else if (childNode.DataContext is BitDataItemObject) {
                    childNode.Focus();
                }
            }
        }

        /// <summary>
        /// Down, Up and Right all step forward and Left steps back, wrapping at both ends.
        /// PreviewKeyDown tunnels, so for a key pressed on a bit row the parent TreeViewItem, which
        /// has children, handles it first and moves among the bits. A top-level row without
        /// children moves among trvData's top-level items instead. Each branch sets IsSelected on
        /// the target container, which in turn drives trvData_SelectedItemChanged.
        /// </summary>
        private void TreeViewItem_PreviewKeyDown(object sender, KeyEventArgs e) {
            if ((e.Key == Key.Down) || (e.Key == Key.Up) || (e.Key == Key.Right)) {
                if (sender is TreeViewItem) {
                    TreeViewItem childNode = sender as TreeViewItem;
                    if (childNode.Items != null && childNode.Items.Count > 0) {
                        if (this.trvData.SelectedItem is BitDataItemObject) {
                            BitDataItemObject bdi = this.trvData.SelectedItem as BitDataItemObject;

                            int count = childNode.Items.Count;
                            // BitOffset is used directly as the child's position, so the bits must
                            // be listed in offset order; e.g. with 8 bits, offset 7 becomes 8 and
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
                    } else {
                        if (this.trvData.SelectedItem is DataItemObject) {
                            DataItemObject di = this.trvData.SelectedItem as DataItemObject;

                            int count = this.trvData.Items.Count;
                            int selectedIndex = 0;
                            // Finds the selected row by reference among the top-level items; e.g.
                            // with 3 rows and row 2 selected, the index becomes 3 and wraps to 0.
                            for (int i = 0; i < this.trvData.Items.Count; i++) {
                                if (this.trvData.Items[i] == this.trvData.SelectedItem) {
                                    selectedIndex = i;
                                    if (selectedIndex >= 0)
                                        selectedIndex++;
                                    if (selectedIndex >= count) {
                                        selectedIndex = 0;
                                    }
                                    TreeViewItem nextSelectedItem = (TreeViewItem)this.trvData.ItemContainerGenerator.ContainerFromIndex(selectedIndex);
                                    nextSelectedItem.IsSelected = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            } else if (e.Key == Key.Left) {
                if (sender is TreeViewItem) {
                    TreeViewItem childNode = sender as TreeViewItem;
                    if (childNode.Items != null && childNode.Items.Count > 0) {
                        if (this.trvData.SelectedItem is BitDataItemObject) {
                            BitDataItemObject bdi = this.trvData.SelectedItem as BitDataItemObject;

                            int count = childNode.Items.Count;
                            // Stepping back from offset 0 gives -1, which wraps to the last child,
                            // e.g. index 7 of 8.
                            int selectedIndex = bdi.BitOffset;

                            if (selectedIndex >= 0)
                                selectedIndex--;
                            if (selectedIndex < 0)
                                selectedIndex = childNode.Items.Count - 1;

                            TreeViewItem nextSelectedItem = (TreeViewItem)childNode.ItemContainerGenerator.ContainerFromIndex(selectedIndex);
                            nextSelectedItem.IsSelected = true;
                            return;
                        }
                    } else {
                        if (this.trvData.SelectedItem is DataItemObject) {
                            DataItemObject di = this.trvData.SelectedItem as DataItemObject;

                            int count = this.trvData.Items.Count;
                            int selectedIndex = 0;
                            // Same reference search as the forward case; from row 0 the index
                            // wraps to the last row.
                            for (int i = 0; i < this.trvData.Items.Count; i++) {
                                if (this.trvData.Items[i] == this.trvData.SelectedItem) {
                                    selectedIndex = i;
                                    if (selectedIndex >= 0)
                                        selectedIndex--;
                                    if (selectedIndex < 0) {
                                        selectedIndex = this.trvData.Items.Count - 1;
                                    }

                                    TreeViewItem nextSelectedItem = (TreeViewItem)this.trvData.ItemContainerGenerator.ContainerFromIndex(selectedIndex);
                                    nextSelectedItem.IsSelected = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rows are matched by Text rather than by reference, so every row sharing the selected
        /// row's text is flagged.
        /// </summary>
        private void trvData_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            if (e.NewValue is DataItemObject) {
                DataItemObject di = e.NewValue as DataItemObject;
                if (this.trvData.DataContext is ObservableCollection<DataItemObject>) {
                    ObservableCollection<DataItemObject> doc = this.trvData.DataContext as ObservableCollection<DataItemObject>;
                    for (int i = 0; i < doc.Count; i++) {
                        if (doc[i].Text == di.Text) {
                            doc[i].IsSelect = true;
                        } else {
                            doc[i].IsSelect = false;
                        }
                        // Picking a row clears every bit flag in the tree, including the bits of
                        // that row; BitDataItem must be non-null here.
                        if (doc[i].BitDataItem.Count > 0) {
                            for (int j = 0; j < doc[i].BitDataItem.Count; j++) {
                                doc[i].BitDataItem[j].IsSelect = false;
                            }
                        }
                    }
                    this.trvData.DataContext = doc;
                }
            } else if (e.NewValue is BitDataItemObject) {
                int bitOffset;
                string DataItemObjectText = string.Empty;
                string BitDataItemObjectText = string.Empty;
                BitDataItemObject bdi = e.NewValue as BitDataItemObject;
                bitOffset = bdi.BitOffset;
                // The parent row is reached through the bit's DataItemObject property, and its
                // Text picks which row's bits are searched.
                DataItemObjectText = bdi.DataItemObject.Text;
                BitDataItemObjectText = bdi.Text;

                if (this.trvData.DataContext is ObservableCollection<DataItemObject>) {
                    ObservableCollection<DataItemObject> doc = this.trvData.DataContext as ObservableCollection<DataItemObject>;
                    //遍历DataItemObject列表
                    for (int i = 0; i < doc.Count; i++) {
                        // Selecting a bit clears all row flags, its own parent row's included.
                        doc[i].IsSelect = false;//失能所有的DataItemObject的选择
                        //如果text一样，则激活DataItemObject的子BitDataItemObject
                        if (doc[i].Text == DataItemObjectText) {
                            //遍历所有的BitDataItemObject
                            if (doc[i].BitDataItem.Count > 0) {
                                for (int j = 0; j < doc[i].BitDataItem.Count; j++) {
                                    //如果text一样，则激活改条BitDataItemObject
                                    if ((doc[i].BitDataItem[j].Text == BitDataItemObjectText) && (bitOffset == j)) {
                                        doc[i].BitDataItem[j].IsSelect = true;
                                    } else {
                                        doc[i].BitDataItem[j].IsSelect = false;
                                    }
                                }
                            }
                        } else {
                            //失能所有的子BitDataItemObject
                            if (doc[i].BitDataItem.Count > 0) {
                                for (int j = 0; j < doc[i].BitDataItem.Count; j++) {
                                    doc[i].BitDataItem[j].IsSelect = false;
                                }
                            }
                        }
                    }
                    this.trvData.DataContext = doc; ;
                }
            }
        }
    }
}
