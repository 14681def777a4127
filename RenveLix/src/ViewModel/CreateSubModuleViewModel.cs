/*
 * Backs a dialog that edits the ordered list of submodules held by one module. InitModuleViewModel
 * loads the module's current submodules as children of a single root node in SubModuleTreeAdded.
 * It also builds SubModuleTree from the profile's useable submodules, grouped into category and
 * subcategory nodes. Each position in the root's children maps to a subslot two above its
 * zero-based index, and every add, delete or move is first checked against the affected entries'
 * allowed-subslot strings through CheckSubSlotNum. SelectIndex is refreshed on every selection or
 * list change; it marks where the next add goes and decides which available submodules are shown,
 * and OKClick hands the final list back to the module model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GSDPro;
using LanguageSetting;
using RenveLix.Model;
using RenveLix.Tools;
using RenveLix.ViewModel;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using CnifLibX;
namespace RenveLix.ViewModel
{
    /// <summary>
    /// Holds both trees, the selection in each, and the commands the dialog binds to; the edited
    /// state is the root node's children together with SelectIndex.
    /// </summary>
    public class CreateSubModuleViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for the selected node in the added tree; the public property below adds
        /// change notification and slot bookkeeping.
        /// </summary>
        private BaseNodeViewModel _treeModulesAddedSelectBaseNodeViewModel { get; set; }

        public BaseNodeViewModel TreeModulesAddedSelectBaseNodeViewModel
        {
            get
            {
                return _treeModulesAddedSelectBaseNodeViewModel;
            }
            set
            {
                _treeModulesAddedSelectBaseNodeViewModel = value;
                // Both move-enable flags and TempNodeEditable are derived from this selection, so
                // their bindings are refreshed here too.
                RaisePropertyChanged(() => TreeModulesAddedSelectBaseNodeViewModel);
                RaisePropertyChanged(() => UpNodeClickEnable);
                RaisePropertyChanged(() => DownNodeClickEnable);
                RaisePropertyChanged(() => TempNodeEditable);

                // SelectIndex becomes the selected entry's index, so an add inserts before it;
                // with the root or nothing selected it becomes Count, so an add appends. Example:
                // with three entries, selecting the second gives 1 and selecting the root gives 3.
                var cur = (this.TreeModulesAddedSelectBaseNodeViewModel as SubModuleInfoTemp);
                if (cur != null)
                {
                    SelectIndex = _rootBaseNodeViewModel.Children.IndexOf(cur);
                }
                else
                {
                    SelectIndex = _rootBaseNodeViewModel.Children.Count();
                }
            }
        }

        /// <summary>
        /// Backing store for the selected node in the catalogue tree of available submodules.
        /// </summary>
        private BaseNodeViewModel _treeModulesValidSelectedBaseNodeViewModel { get; set; }
        public BaseNodeViewModel TreeModulesValidSelectedBaseNodeViewModel
        {
            get
            {
                return _treeModulesValidSelectedBaseNodeViewModel;
            }
            set
            {
                _treeModulesValidSelectedBaseNodeViewModel = value;
                RaisePropertyChanged(() => TreeModulesValidSelectedBaseNodeViewModel);
                // AddSubModuleEnable is the only derived flag that depends on this selection.
                RaisePropertyChanged(() => AddSubModuleEnable);
            }
        }

        /// <summary>
        /// The single top node of SubModuleTreeAdded; its Children, in order, are the submodules
        /// being edited, and child index i stands for subslot i + 2.
        /// </summary>
        private BaseNodeViewModel _rootBaseNodeViewModel;
        /// <summary>
        /// Set by InitModuleViewModel and updated by OKClick, so it must be initialised before OK
        /// is used.
        /// </summary>
        private ModuleModel ModuleModel;
        /// <summary>
        /// Writing this field directly skips the setter below and leaves the visibility of
        /// available submodules unchanged.
        /// </summary>
        public int selectIndex;
        /// <summary>
        /// Zero-based insert position in the root's children; the subslot being offered is
        /// SelectIndex + 2. Each write re-runs UpdateSupportedSubModules so that catalogue
        /// visibility follows it.
        /// </summary>
        public int SelectIndex
        {
            set
            {
                selectIndex = value;
                UpdateSupportedSubModules();
            }
            get
            {
                return selectIndex;
            }
        }

        /// <summary>
        /// Flat list of every useable submodule found in the profile; it is filled by
        /// InitModuleViewModel and read only to look up allowed subslots by module ID.
        /// </summary>
        List<UseableSubModule> useableSubModules;
        private string subModulename;
        /// <summary>
        /// Meant to run once after construction, because it appends to the root's children,
        /// SubModuleTree and useableSubModules without clearing them. It loads the existing
        /// entries, builds the grouped catalogue, refreshes visibility, copies allowed subslots
        /// onto the existing entries and finally validates them.
        /// </summary>
        public void InitModuleViewModel(ModuleModel module)
        {
            ModuleModel = module;
            subModulename = module.DisplayName;

            _rootBaseNodeViewModel.NodeName = module.DisplayName;
            _rootBaseNodeViewModel.ToolTip = module.ModuleInfo.Description;

            // Existing submodules keep their stored order. Each Add fires
            // ModuleTreeAdded_CollectionChanged, which renumbers Index and, with no entry
            // selected, sets SelectIndex to the new Count.
            var subModules = module.SubModules;
            if (subModules != null)
            {
                foreach (var moduleMWithSubInfo in subModules)
                {
                    // AllowSlots is not passed to this constructor; it is filled from
                    // useableSubModules further down.
                    _rootBaseNodeViewModel.Children.Add(new SubModuleInfoTemp(moduleMWithSubInfo.ModuleInfo.ModuleType, moduleMWithSubInfo.ModuleID, moduleMWithSubInfo.SubModuleIDString, moduleMWithSubInfo.ModuleInfo.ConfigConfirm)
                    {
                        Description = moduleMWithSubInfo.ModuleInfo.ModuleType,
                        DisplayName = moduleMWithSubInfo.DisplayName,
                        Guid = moduleMWithSubInfo.Guid,
                        IsAdded = true
                    });
                }
            }

            // MSC collects one SubmoduleCategory per distinct pair of category text and
            // subcategory text.
            List<SubmoduleCategory> MSC = new List<SubmoduleCategory>();
            foreach (var canUseModule in ModuleModel.ModuleItem.UseableSubmodules)
            {
                // Each useable reference names a submodule ID, and the profile's submodule list
                // supplies its details. A reference with no match is skipped both here and in the
                // flat list.
                SubmoduleItem canUseModuleItem = PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.SubmoduleList.Where(m => m.ID.Equals(canUseModule.SubmoduleItemTarget)).FirstOrDefault();
                if (canUseModuleItem != null)
                {
                    string ItCategoryString = "";
                    string ItSubCategoryString = "";

                    // A category or subcategory reference with no match in the profile's category
                    // list leaves its text empty, and that later decides where the item lands in
                    // the tree.
                    var itCategoty = PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.CategoryList.Where(m => m.ID.Equals(canUseModuleItem.ModuleInfo.CategoryRef)).FirstOrDefault();
                    if (itCategoty != null)
                    {
                        ItCategoryString = PubFile._iSo15745Profile.GetTextByTextID(itCategoty.TextId);
                    }

                    var itSubCategoty = PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.CategoryList.Where(m => m.ID.Equals(canUseModuleItem.ModuleInfo.SubCategory1Ref)).FirstOrDefault();
                    if (itSubCategoty != null)
                    {
                        ItSubCategoryString = PubFile._iSo15745Profile.GetTextByTextID(itSubCategoty.TextId);
                    }

                    // Both texts must match, so items that share a category but differ in
                    // subcategory form separate groups.
                    var existCategory = MSC.Where(m => m.Category.Equals(ItCategoryString) & m.SubCategory.Equals(ItSubCategoryString)).FirstOrDefault();
                    if (existCategory != null)
                    {
                        // The allowed-subslot string comes from the module's own reference, not
                        // from the profile item.
                        var item = new SubmoduleItemsAndAllowSlot()
                        {
                            AllowSlots = canUseModule.AllowedInSubslots,
                            submoduleItem = canUseModuleItem
                        };

                        existCategory.SubmoduleItemsAndAllowSlots.Add(item);
                    }
                    else
                    {
                        var submoduleCategory = new SubmoduleCategory()
                        {
                            Category = ItCategoryString,
                            SubCategory = ItSubCategoryString,
                            SubmoduleItemsAndAllowSlots = new List<SubmoduleItemsAndAllowSlot>() { new SubmoduleItemsAndAllowSlot() { AllowSlots = canUseModule.AllowedInSubslots, submoduleItem = canUseModuleItem } }
                        };

                        MSC.Add(submoduleCategory);
                    }

                }

                // This flat list, keyed by module ID, is used below to copy AllowedInSlots onto
                // the submodules the module already holds. A target the profile lacks is left out.
                if (canUseModuleItem != null)
                    useableSubModules.Add(new UseableSubModule(
                        PubFile._iSo15745Profile.GetTextByTextID(canUseModuleItem.ModuleInfo.Name.TextId),
                        canUseModuleItem.ID, canUseModule.AllowedInSubslots,
                        PubFile._iSo15745Profile.GetTextByTextID(canUseModuleItem.ModuleInfo.InfoText.TextId),
                        canUseModuleItem.ModuleInfo.ConfigConfirm
                    ));
            }


            // This second pass merges the pair groups by category text alone and keeps their
            // first-seen order inside each category.
            List<MainSubmoduleCategory> MainMSC = new List<MainSubmoduleCategory>();
            foreach (SubmoduleCategory submoduleCategory in MSC)
            {

                var mainSubmoduleCategory = MainMSC.Where(m => m.Category.Equals(submoduleCategory.Category)).FirstOrDefault();
                if (mainSubmoduleCategory != null)
                {
                    mainSubmoduleCategory.submoduleCategories.Add(submoduleCategory);
                }
                else
                {
                    var submain = new MainSubmoduleCategory()
                    {
                        Category = submoduleCategory.Category,
                        submoduleCategories = new List<SubmoduleCategory>() { submoduleCategory }
                    };
                    MainMSC.Add(submain);
                }
            }

            // Categories are sorted by their text with the default string comparer, so an empty
            // category text sorts first.
            MainMSC = MainMSC.OrderBy(m => m.Category).ToList();
            for (int i = 0; i < MainMSC.Count; i++)
            {
                var SubmodulesAndSlots = MainMSC[i];
                // A named category becomes a top-level ModuleCate. Inside it, named subcategories
                // become nested ModuleCate nodes, and items without a subcategory sit directly
                // under the category. An item's CategoryRef is SubCategory1Ref or CategoryRef,
                // depending on which level holds it.
                if (SubmodulesAndSlots.Category != "")
                {
                    var moduleCate = new ModuleCate(SubmodulesAndSlots.Category);
                    for (int j = 0; j < SubmodulesAndSlots.submoduleCategories.Count; j++)
                    {
                        SubmoduleCategory subModuleID = SubmodulesAndSlots.submoduleCategories[j];
                        if (subModuleID.SubCategory != "")
                        {
                            var moduleCate2 = new ModuleCate(subModuleID.SubCategory);
                            foreach (var submoduleItem in subModuleID.SubmoduleItemsAndAllowSlots)
                            {
                                moduleCate2.Children.Add(new UseableSubModule(PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.Name.TextId), submoduleItem.submoduleItem.ID, submoduleItem.AllowSlots, PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.InfoText.TextId), submoduleItem.submoduleItem.ModuleInfo.ConfigConfirm)
                                {
                                    CategoryRef = submoduleItem.submoduleItem.ModuleInfo.SubCategory1Ref
                                });
                            }

                            moduleCate.Children.Add(moduleCate2);
                        }
                        else
                        {
                            foreach (var submoduleItem in subModuleID.SubmoduleItemsAndAllowSlots)
                            {
                                moduleCate.Children.Add(new UseableSubModule(PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.Name.TextId), submoduleItem.submoduleItem.ID, submoduleItem.AllowSlots, PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.InfoText.TextId), submoduleItem.submoduleItem.ModuleInfo.ConfigConfirm)
                                {
                                    CategoryRef = submoduleItem.submoduleItem.ModuleInfo.CategoryRef
                                });
                            }
                        }
                    }
                    SubModuleTree.Add(moduleCate);
                }
                else
                {
                    // For items without a category text, a non-null subcategory text becomes its
                    // own top-level ModuleCate; otherwise the items are added straight to the top
                    // level.
                    for (int j = 0; j < SubmodulesAndSlots.submoduleCategories.Count; j++)
                    {
                        if (SubmodulesAndSlots.submoduleCategories[j].SubCategory != null)
                        {
                            var moduleCate = new ModuleCate(SubmodulesAndSlots.submoduleCategories[j].SubCategory);

                            foreach (var submoduleItem in SubmodulesAndSlots.submoduleCategories[j].SubmoduleItemsAndAllowSlots)
                            {
                                moduleCate.Children.Add(new UseableSubModule(PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.Name.TextId), submoduleItem.submoduleItem.ID, submoduleItem.AllowSlots, PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.InfoText.TextId), submoduleItem.submoduleItem.ModuleInfo.ConfigConfirm)
                                {
                                    CategoryRef = submoduleItem.submoduleItem.ModuleInfo.SubCategory1Ref
                                });
                            }

                            SubModuleTree.Add(moduleCate);
                        }
                        else
                        {
                            foreach (var submoduleItem in SubmodulesAndSlots.submoduleCategories[j].SubmoduleItemsAndAllowSlots)
                            {
                                SubModuleTree.Add(new UseableSubModule(PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.Name.TextId), submoduleItem.submoduleItem.ID, submoduleItem.AllowSlots, PubFile._iSo15745Profile.GetTextByTextID(submoduleItem.submoduleItem.ModuleInfo.InfoText.TextId), submoduleItem.submoduleItem.ModuleInfo.ConfigConfirm)
                                {
                                    CategoryRef = submoduleItem.submoduleItem.ModuleInfo.CategoryRef
                                });
                            }
                        }
                    }

                }
            }

            // When there is no usable submodule at all, the user is told and DialogResult is set
            // to false, but the method still runs to the end.
            if (SubModuleTree.Count == 0)
            {
                System.Windows.MessageBox.Show(LanguageSetting.AIOStringInfo.NotSupportSubmodule);
                DialogResult = false;
            }

            // SubModuleTree is now filled, so visibility is applied for the current SelectIndex;
            // the calls made while entries were loading ran over an empty catalogue.
            UpdateSupportedSubModules();


            if (_rootBaseNodeViewModel.Children != null)
            {
                foreach (var item in _rootBaseNodeViewModel.Children)
                {
                    var subModuleInfoTemp = (item as SubModuleInfoTemp);
                    // Existing entries are matched by their submodule ID string against the flat
                    // list; an entry whose ID is not found keeps the AllowSlots it was built with.
                    var useablem = useableSubModules.Where(m => subModuleInfoTemp.ModuleIDString == m.ModuleID).FirstOrDefault();
                    if (useablem != null)
                    {
                        subModuleInfoTemp.AllowSlots = useablem.AllowedInSlots;
                    }
                }
            }

            // AddSlot 0 takes the second branch with StarSlot 1, so every loaded entry is checked
            // at its current subslot (Index + 1) and the first mismatch is shown. The result is
            // ignored and no entry is removed.
            CheckSubSlotNumToEnd(1, 0);
        }

        /// <summary>
        /// Groups profile submodules that share both a category text and a subcategory text.
        /// </summary>
        public class SubmoduleCategory
        {
            public string Category;
            public string SubCategory;
            public List<SubmoduleItemsAndAllowSlot> SubmoduleItemsAndAllowSlots;
            public SubmoduleCategory()
            {
                this.SubmoduleItemsAndAllowSlots = new List<SubmoduleItemsAndAllowSlot>();
            }
        }

        /// <summary>
        /// Pairs a profile submodule with the allowed-subslot string that the module's reference
        /// gives for it.
        /// </summary>
        public class SubmoduleItemsAndAllowSlot
        {
            public SubmoduleItem submoduleItem;
            public string AllowSlots;
            public SubmoduleItemsAndAllowSlot()
            {
                this.submoduleItem = new SubmoduleItem();
                this.AllowSlots = "";
            }
        }

        /// <summary>
        /// Groups SubmoduleCategory entries under one category text.
        /// </summary>
        public class MainSubmoduleCategory
        {
            public string Category;
            public List<SubmoduleCategory> submoduleCategories;
            public MainSubmoduleCategory()
            {
                this.submoduleCategories = new List<SubmoduleCategory>();
            }
        }

        /// <summary>
        /// Sets Visiable on every UseableSubModule in SubModuleTree, down through two levels of
        /// ModuleCate nesting, to whether it accepts subslot SelectIndex + 2, the subslot an add
        /// would take. The flag is written only when it changes, and the flags of category nodes
        /// are never touched.
        /// </summary>
        void UpdateSupportedSubModules()
        {
            foreach (var item in this.SubModuleTree)
            {
                var useSubModule = item as UseableSubModule;
                if (useSubModule != null)
                {
                    if (CheckSubSlotNum(SelectIndex + 2, useSubModule.AllowedInSlots))
                    {
                        if (!item.Visiable)
                        {
                            item.Visiable = true;
                        }
                    }
                    else
                    {
                        if (item.Visiable)
                        {
                            item.Visiable = false;
                        }
                    }
                }

                var moduleItem = item as ModuleCate;
                if (moduleItem != null)
                {
                    foreach (var item2 in moduleItem.Children)
                    {
                        var useSubModule2 = item2 as UseableSubModule;
                        if (useSubModule2 != null)
                        {
                            if (CheckSubSlotNum(SelectIndex + 2, useSubModule2.AllowedInSlots))
                            {
                                if (!item2.Visiable)
                                {
                                    item2.Visiable = true;
                                }
                            }
                            else
                            {
                                if (item2.Visiable)
                                {
                                    item2.Visiable = false;
                                }
                            }
                        }
                        else
                        {
                            var moduleItem2 = item2 as ModuleCate;
                            if (moduleItem2 != null)
                            {
                                foreach (var item3 in moduleItem2.Children)
                                {
                                    var useSubModule3 = item3 as UseableSubModule;
                                    if (useSubModule3 != null)
                                    {
                                        if (CheckSubSlotNum(SelectIndex + 2, useSubModule3.AllowedInSlots))
                                        {
                                            if (!item3.Visiable)
                                            {
                                                item3.Visiable = true;
                                            }
                                        }
                                        else
                                        {
                                            if (item3.Visiable)
                                            {
                                                item3.Visiable = false;
                                            }
                                        }
                                    }

                                }
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Creates empty collections and commands and places the root node as the only top entry of
        /// SubModuleTreeAdded; InitModuleViewModel fills the trees afterwards.
        /// </summary>
        public CreateSubModuleViewModel()
        {
            this.useableSubModules = new List<UseableSubModule>();

            this.SubModuleTree = new ObservableCollection<BaseNodeViewModel>();
            this.SubModuleTreeAdded = new ObservableCollection<BaseNodeViewModel>();

            this.AddSubModuleClickCommand = new RelayCommand(AddSubModuleClick);
            this.DeleteSubModuleClickCommand = new RelayCommand(DeleteSubModuleClick);
            this.UpNodeClickCommand = new RelayCommand(UpNodeClick);
            this.DownNodeClickCommand = new RelayCommand(DownNodeClick);

            this.OKCommand = new RelayCommand(OKClick);

            _rootBaseNodeViewModel = new BaseNodeViewModel()
            {
                Icon = "Image/subModules.png",
                NodeName = "SubModule",
                IsExpanded = true
            };

            // Subscribing before any child is added ensures that every entry, including those
            // loaded by InitModuleViewModel, receives its Index.
            _rootBaseNodeViewModel.Children.CollectionChanged += this.ModuleTreeAdded_CollectionChanged;
            SubModuleTreeAdded.Add(_rootBaseNodeViewModel);
        }


        /// <summary>
        /// Passes the edited entries, in their current order, to ModuleModel.UpdateModules and then
        /// reports success through DialogResult.
        /// </summary>
        void OKClick()
        {
            var moduleItems = GetAddedList();
            this.ModuleModel.UpdateModules(moduleItems);
            DialogResult = true;
        }

        /// <summary>
        /// Runs after every insert, remove or move on the root's children. It renumbers Index from
        /// 1 in list order, then recomputes SelectIndex for the entry that is still selected.
        /// Example: with the second entry selected (SelectIndex 1), an add inserts at 1 and the
        /// selected entry moves to 2. SelectIndex then becomes 2, so repeated adds land in order
        /// just before the selection.
        /// </summary>
        void ModuleTreeAdded_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (int i = 0; i < _rootBaseNodeViewModel.Children.Count; i++)
            {
                var item = _rootBaseNodeViewModel.Children[i] as SubModuleInfoTemp;
                if (item != null)
                {
                    item.Index = i + 1;
                }
            }

            var selected = this.TreeModulesAddedSelectBaseNodeViewModel as SubModuleInfoTemp;
            if (selected != null)
            {
                SelectIndex = _rootBaseNodeViewModel.Children.IndexOf(selected);
            }
            else
            {
                SelectIndex = _rootBaseNodeViewModel.Children.Count();
            }
        }

        /// <summary>
        /// Returns null when the root, nothing, or a node that is not a ModuleInfoTemp is selected.
        /// </summary>
        public ModuleInfoTemp GetAddedSelectedSubModule()
        {
            return this.TreeModulesAddedSelectBaseNodeViewModel as ModuleInfoTemp;
        }

        /// <summary>
        /// Swaps the selected entry with the one after it. The enable flag is read again here
        /// because its change notice is raised only when the selection changes, not after a move.
        /// </summary>
        void DownNodeClick()
        {
            if (DownNodeClickEnable == false)
            {
                return;
            }

            var module = GetAddedSelectedSubModule();

            var index = _rootBaseNodeViewModel.Children.IndexOf(module);

            // index + 1 is the selected entry's 1-based position and index + 2 the next one's;
            // each entry is tried at the other's subslot before anything moves. Example: at index
            // 0, the selected entry is tried at subslot 3 and the next entry at subslot 2.
            if(CheckSubSlotNumDoExchange(index+1, index + 2) == false)
            {
                return;
            }

            // Move fires CollectionChanged, which renumbers Index and updates SelectIndex.
            this._rootBaseNodeViewModel.Children.Move(index, index + 1);
        }

        void UpNodeClick()
        {
            if (UpNodeClickEnable == false)
            {
                return;
            }
            var module = GetAddedSelectedSubModule();

            var index = _rootBaseNodeViewModel.Children.IndexOf(module);

            // This is the same exchange check made against the previous entry. Example: at index
            // 2, the selected entry is tried at subslot 3 and the previous entry at subslot 4.
            if (CheckSubSlotNumDoExchange(index + 1, index) == false)
            {
                return;
            }

            this._rootBaseNodeViewModel.Children.Move(index, index - 1);
        }

        /// <summary>
        /// Removes the selected entry, but only after every later entry has been checked against
        /// the subslot one lower.
        /// </summary>
        void DeleteSubModuleClick()
        {
            if (TreeModulesAddedSelectBaseNodeViewModel == null)
                return;
            var module = this.TreeModulesAddedSelectBaseNodeViewModel as ModuleInfoTemp;
            if (module != null)
            {
                var index = _rootBaseNodeViewModel.Children.IndexOf(module);

                // SelectIndex tracks the selected entry, so StarSlot SelectIndex + 2 is the
                // removed entry's subslot, and every entry after it must fit one subslot lower.
                // Example: removing the second of three entries (subslots 2, 3, 4) checks only the
                // third entry, at subslot 3.
                if (_rootBaseNodeViewModel.Children != null && CheckSubSlotNumToEnd(SelectIndex + 2, -1) == false)
                {
                    return;
                }

                this._rootBaseNodeViewModel.Children.Remove(module);

                // Selection moves to the entry that took the removed one's place, or to the new
                // last entry if the last was removed; when the list is empty, no entry is marked.
                if (this._rootBaseNodeViewModel.Children.Count() > index)
                {
                    this._rootBaseNodeViewModel.Children[index].IsSelected = true;
                }
                else if (this._rootBaseNodeViewModel.Children.Count() > 0)
                {
                    this._rootBaseNodeViewModel.Children.Last().IsSelected = true;
                }
            }

        }


        /// <summary>
        /// Inserts the selected catalogue submodule at SelectIndex, after checking that it and
        /// every entry it pushes down fit their new subslots.
        /// </summary>
        void AddSubModuleClick()
        {
            if (TreeModulesValidSelectedBaseNodeViewModel == null)
                return;
            var module = this.TreeModulesValidSelectedBaseNodeViewModel as UseableSubModule;
            if (module != null)
            {
                // StarSlot SelectIndex + 1 is the 1-based position of the first entry that will
                // shift. Example: with entries at subslots 2, 3 and 4 and the second selected
                // (SelectIndex 1), the second and third entries are tried at 4 and 5 and the new
                // module at 3.
                if (_rootBaseNodeViewModel.Children != null && CheckSubSlotNumToEnd(SelectIndex + 1, 1) == false)
                {
                    return;
                }
                // A new entry gets module ID 0 and carries the catalogue's AllowedInSlots
                // directly, unlike loaded entries, whose slots are copied in InitModuleViewModel.
                SubModuleInfoTemp smI = new SubModuleInfoTemp(module.ModuleType, 0, module.ModuleID, module.AllowedInSlots, module.ConfigConfirm);
                smI.Description = module.Description;
                // The insert goes before the selected entry; CollectionChanged then renumbers the
                // list and moves SelectIndex past the new entry.
                this._rootBaseNodeViewModel.Children.Insert(SelectIndex, smI);
            }
        }

        #region 校验插槽
        /// <summary>
        /// Checks that the entries from StarSlot onward still fit after shifting by AddSlot
        /// subslots; it shows a message and returns false at the first one that does not. With a
        /// positive AddSlot, StarSlot is a 1-based list position, and the catalogue selection is
        /// also checked at StarSlot + AddSlot. With zero or negative AddSlot, StarSlot is a subslot
        /// and only the entries after it are checked.
        /// </summary>
        bool CheckSubSlotNumToEnd(int StarSlot, int AddSlot)
        {
            if (AddSlot > 0)
            {
                IEnumerable<BaseNodeViewModel> subModule = this._rootBaseNodeViewModel.Children.Where(a => _rootBaseNodeViewModel.Children.IndexOf(a) + 1 >= StarSlot);
                if (subModule != null && subModule.Count() > 0)
                {
                    foreach (BaseNodeViewModel item in subModule)
                    {
                        int i = (_rootBaseNodeViewModel.Children.IndexOf(item) + 1);
                        SubModuleInfoTemp temp = (item as SubModuleInfoTemp);
                        // i is the entry's 1-based position, so i + 1 is its current subslot and i
                        // + 1 + AddSlot its subslot after the shift.
                        if (CheckSubSlotNum(i + 1 + AddSlot, temp.AllowSlots) == false)
                        {
                            MessageBox.Show(string.Format(AIOStringInfo.Subslot_CantMoveTo, i, temp.DisplayName, i + AddSlot,StringHelper.SlotValidView_Sub(temp.AllowSlots)));
                            return false;
                        }
                    }
                }

                // The catalogue submodule being added is checked at StarSlot + AddSlot, the
                // subslot it will occupy; a selection that is not a UseableSubModule is not
                // checked.
                if (this.TreeModulesValidSelectedBaseNodeViewModel != null)
                {
                    var useSubModule = this.TreeModulesValidSelectedBaseNodeViewModel as UseableSubModule;
                    if (useSubModule != null)
                    {
                        if (CheckSubSlotNum(StarSlot + AddSlot, useSubModule.AllowedInSlots) == false)
                        {
                            MessageBox.Show(string.Format(AIOStringInfo.Subslot_CantMoveTo, StarSlot-1, useSubModule.NodeName, StarSlot - (1) + AddSlot, StringHelper.SlotValidView_Sub(useSubModule.AllowedInSlots)));
                            return false;
                        }
                    }
                }

                return true;
            }
            else
            {
                // Index is the 1-based position set in ModuleTreeAdded_CollectionChanged, so an
                // entry's subslot is Index + 1, as in the add branch. Only entries whose subslot is
                // after StarSlot are checked.
                IEnumerable<BaseNodeViewModel> subModule = this._rootBaseNodeViewModel.Children.Where(a => (a as ModuleInfoTemp).Index + 1 > StarSlot);
                if (subModule != null && subModule.Count() > 0)
                {

                    foreach (var item in subModule)
                    {
                        ModuleInfoTemp temp = (item as ModuleInfoTemp);
                        int i = temp.Index;
                        // i + 1 + AddSlot is the subslot after the shift; with AddSlot 0, this
                        // checks the current subslot.
                        if (CheckSubSlotNum(i + 1 + AddSlot, temp.AllowSlots) == false)
                        {
                            MessageBox.Show(string.Format(AIOStringInfo.Slot_CantMoveTo, i, temp.DisplayName, i + AddSlot, StringHelper.SlotValidView(temp.AllowSlots)));
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 校验模块是否能交换
        /// </summary>
        bool CheckSubSlotNumDoExchange(int Slot1,int Slot2)
        {
            // Slot1 and Slot2 are 1-based positions, so each list index is one less and each
            // subslot one more. Each entry is tried at the other's subslot, and the first failure
            // is shown and ends the check.
            SubModuleInfoTemp temp = (_rootBaseNodeViewModel.Children[Slot1 - 1] as SubModuleInfoTemp);
            SubModuleInfoTemp temp2 = (_rootBaseNodeViewModel.Children[Slot2 - 1] as SubModuleInfoTemp);
            if (CheckSubSlotNum(Slot2 + 1, temp.AllowSlots) == false)
            {
                MessageBox.Show(string.Format(AIOStringInfo.Subslot_CantMoveTo, Slot1, temp.DisplayName, Slot2, StringHelper.SlotValidView_Sub(temp.AllowSlots)));
                return false;
            }
            if (CheckSubSlotNum(Slot1 + 1, temp2.AllowSlots) == false)
            {
                MessageBox.Show(string.Format(AIOStringInfo.Subslot_CantMoveTo, Slot2, temp2.DisplayName, Slot1, StringHelper.SlotValidView_Sub(temp2.AllowSlots)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tells whether slotNum is allowed by a space-separated string of single numbers and
        /// "s...l" ranges; a null or blank string allows nothing. Example: for "1 3...5 8", slot 4
        /// is allowed by the range, slot 8 by a single value, and slot 6 by neither.
        /// </summary>
        private bool CheckSubSlotNum(int slotNum, string allowedInSlots)
        {
            List<AllowValueInt> allowValueIntList = new List<AllowValueInt>();
            int[] intItems = new int[0];

            string allowedSubslots = allowedInSlots;

            if (string.IsNullOrEmpty(allowedSubslots?.Trim(' ')) == false)
            {
                // Range tokens are split on "..." with empty parts dropped, so a token such as
                // "3..." yields a single part and is logged and skipped below.
                var rangeTokens = allowedSubslots.Split(' ').Where(s => s.Contains("...")).Select(s => s.Split(new string[] { "..." }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                foreach (var item in rangeTokens)
                {
                    if (item.Length == 2)
                    {
                        int s = System.Convert.ToInt32(item[0]);
                        int l = System.Convert.ToInt32(item[1]);
                        // A range whose start is above its end is shown in a message box and
                        // ignored.
                        if (s > l)
                        {
                            System.Windows.MessageBox.Show(string.Format("模块槽位范围错误, SubSlot范围起始：[{0}] 终止：[{1}] 起始值大于终止值，无效", s, l));
                        }
                        else
                        {
                            // Ranges are kept only in ascending order. A range that starts below
                            // the end of the last kept range is logged and ignored, while a start
                            // equal to that end is accepted.
                            AllowValueInt lastItem = allowValueIntList.LastOrDefault();
                            if (lastItem != null)
                            {
                                if (lastItem.LValue > s)
                                {
                                    LoggerFactory.GetLogger().Warning(string.Format("模块槽位范围错误, SubSlot范围起始：[{0}] 终止：[{1}] 起始值应大于前一组的终止值，自动跳过", lastItem.LValue, s));
                                }
                                else
                                {
                                    allowValueIntList.Add(new AllowValueInt { LValue = l, SValue = s });
                                }
                            }
                            else
                            {
                                allowValueIntList.Add(new AllowValueInt { LValue = l, SValue = s });
                            }
                        }
                    }
                    else
                    {
                        LoggerFactory.GetLogger().Warning("模块的AllowedInSubslots格式错误，自动跳过..." + allowedSubslots);
                    }
                }

                try
                {
                    // All non-range tokens are parsed in one pass, so a single non-numeric token,
                    // or an empty token from two adjacent spaces, drops every single value while
                    // the ranges still apply.
                    intItems = allowedSubslots.Split(' ').Where(s => !s.Contains("...")).Select(s => Convert.ToInt32(s)).ToArray();
                }
                catch (Exception)
                {
                    LoggerFactory.GetLogger().Warning("模块的AllowedInSubslots格式错误，自动跳过..." + allowedSubslots);
                }
            }

            // Single values are tested first, then the inclusive ranges.
            if (intItems != null && intItems.Contains(slotNum))
            {
                return true;
            }

            if (allowValueIntList != null && allowValueIntList.Any(SlotsRange => slotNum >= SlotsRange.SValue && slotNum <= SlotsRange.LValue))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region AddSubModule
        /// <summary>
        /// The module's display name, captured in InitModuleViewModel; no change notification is
        /// raised for it.
        /// </summary>
        public string SubModuleName
        {
            get { return subModulename; }
        }

        /// <summary>
        /// Catalogue of available submodules, made of ModuleCate category nodes and
        /// UseableSubModule leaves and filled by InitModuleViewModel.
        /// </summary>
        public ObservableCollection<BaseNodeViewModel> SubModuleTree
        {
            get;set;
        }

        /// <summary>
        /// Holds only _rootBaseNodeViewModel, so the edited entries appear beneath one root.
        /// </summary>
        public ObservableCollection<BaseNodeViewModel> SubModuleTreeAdded
        {
            get;set;
        }
        #endregion

        #region Commands
        public RelayCommand AddSubModuleClickCommand
        {
            get;
            set;
        }
        public RelayCommand DeleteSubModuleClickCommand
        {
            get;
            set;
        }
        public RelayCommand UpNodeClickCommand
        {
            get;
            set;
        }

        public RelayCommand DownNodeClickCommand
        {
            get;
            set;
        }

        public RelayCommand OKCommand
        {
            get;
            set;
        }

        /// <summary>
        /// A new command is built on every read, and it only sets DialogResult to false.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get { return new RelayCommand(() => { DialogResult = false; }); }
        }
        #endregion

        #region isVisiable
        /// <summary>
        /// True when an entry other than the first is selected; TempNodeEditable keeps it false for
        /// the root and for no selection.
        /// </summary>
        public bool UpNodeClickEnable
        {
            get
            {
                if (TempNodeEditable == false) return false;
                if (_rootBaseNodeViewModel.Children.IndexOf(TreeModulesAddedSelectBaseNodeViewModel) > 0) return true;
                return false;
            }
        }

        /// <summary>
        /// True when an entry other than the last is selected, and false for the root and for no
        /// selection.
        /// </summary>
        public bool DownNodeClickEnable
        {
            get
            {
                if (TempNodeEditable)
                {
                    if (_rootBaseNodeViewModel.Children.IndexOf(TreeModulesAddedSelectBaseNodeViewModel) < _rootBaseNodeViewModel.Children.Count - 1) return true;
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the root's SubModuleInfoTemp children in display order; the list holds
        /// references to the same entry objects.
        /// </summary>
        public List<SubModuleInfoTemp> GetAddedList()
        {
            List<SubModuleInfoTemp> moduleInfoList = new List<SubModuleInfoTemp>();
            foreach (var baseNode in _rootBaseNodeViewModel.Children)
            {
                var subModule = baseNode as SubModuleInfoTemp;
                if (subModule != null)
                {
                    moduleInfoList.Add(subModule);
                }
            }

            return moduleInfoList;
        }

        /// <summary>
        /// Only a UseableSubModule leaf can be added, so category nodes give false.
        /// </summary>
        public bool AddSubModuleEnable
        {
            get
            {
                if (TreeModulesValidSelectedBaseNodeViewModel == null)
                    return false;

                if (TreeModulesValidSelectedBaseNodeViewModel is UseableSubModule)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gates UpNodeClickEnable and DownNodeClickEnable: it is false when nothing is selected
        /// and when the root node is selected.
        /// </summary>
        public bool TempNodeEditable
        {
            get
            {
                if (TreeModulesAddedSelectBaseNodeViewModel == null)
                    return false;

                if (this.TreeModulesAddedSelectBaseNodeViewModel.Equals(_rootBaseNodeViewModel))
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Set to true by OKClick and to false by CancelCommand or when no submodule is available;
        /// every write raises a change notification.
        /// </summary>
        private bool? dialogResult;
        public bool? DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        /// <summary>
        /// Names longer than 30 characters are ignored without any notice.
        /// </summary>
        public void RenameSelectedModule(string newName)
        {
            if (newName.Length > 30)
                return;
            GetAddedSelectedSubModule().DisplayName = newName;
        }
    }
}
