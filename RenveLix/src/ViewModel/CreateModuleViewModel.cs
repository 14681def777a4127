/*
 * View model for a dialog that edits the ordered list of modules on a CommBoardModel.
 * InitModuleViewModel fills two trees: the modules already on the board, as children of one root
 * node, and a categorized tree of modules the board accepts, looked up in the GSDPro profile. Add,
 * delete, up and down commands change the root's children, check slot rules against each module's
 * allowed-slot string, and then rerun CalPower to update the power balance and error text. A
 * CollectionChanged handler renumbers slot indexes and recomputes SelectIndex after every change.
 * OKClick rechecks power and then writes the list back to the board.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.Specialized;
using System.Windows;
using RenveLix.Model;
using LanguageSetting;
using RenveLix.Tools;
using GSDPro;

namespace RenveLix.ViewModel
{
    public class CreateModuleViewModel:GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Negated running consumption after the last module CalPower walked, so a negative value
        /// means the modules draw more than is supplied.
        /// </summary>
        int currentResidual;
        /// <summary>
        /// Index of the first module at which the running consumption went above zero; CalPower
        /// resets it to 0, which means no such module was found.
        /// </summary>
        private int NeedCurrentSlot;
        /// <summary>
        /// Error text built by CalPower; when it is set, CurrentInfo shows it instead of its own
        /// fallback text.
        /// </summary>
        string powerModuleErr;
        string currentSelectPowerModuleInfo;
        private BaseNodeViewModel _treeModulesAddedSelectBaseNodeViewModel;
        private BaseNodeViewModel _treeModulesValidSelectedBaseNodeViewModel;
        /// <summary>
        /// Root of the added-modules tree; its Children hold the board's modules in slot order, and
        /// every power, slot and move calculation in this class walks that list.
        /// </summary>
        private BaseNodeViewModel _rootBaseNodeViewModel;
        /// <summary>
        /// Board being edited; it is set by InitModuleViewModel, and OKClick and CalPower read its
        /// own power value from deviceAccessPointItem.
        /// </summary>
        private CommBoardModel CommBoard;
        public int selectIndex = 0;
        /// <summary>
        /// Flat list of the modules the board accepts, with power and allowed slots; power and slot
        /// lookups find entries here by ModuleID, not in the nodes shown in ModuleTree.
        /// </summary>
        List<UseableModule> useableModules;
        string boardname;
        /// <summary>
        /// Tree of modules that can be added, grouped by category; InitModuleViewModel rebuilds it.
        /// </summary>
        ObservableCollection<BaseNodeViewModel> moduleTree;
        /// <summary>
        /// Holds only the root node, so the view shows the board as a single expandable node.
        /// </summary>
        ObservableCollection<BaseNodeViewModel> moduleTreeAdded;
        RelayCommand addModuleClickCommand;
        RelayCommand deleteModuleClickCommand;
        RelayCommand upNodeClickCommand;
        RelayCommand downNodeClickCommand;
        RelayCommand okCommand;
        bool? dialogResult=null;
        /// <summary>
        /// The handler is attached to the root's Children here, before any module is added, so the
        /// modules that InitModuleViewModel loads are numbered too.
        /// </summary>
        public CreateModuleViewModel()
	    {
            useableModules = new List<UseableModule>();
            ModuleTree = new ObservableCollection<BaseNodeViewModel>();
            ModuleTreeAdded = new ObservableCollection<BaseNodeViewModel>();
            AddModuleClickCommand = new RelayCommand(AddModuleClick);
            DeleteModuleClickCommand = new RelayCommand(DeleteModuleClick);
            UpNodeClickCommand = new RelayCommand(UpNodeClick);
            DownNodeClickCommand = new RelayCommand(DownNodeClick);
            OKCommand = new RelayCommand(OKClick);
            _rootBaseNodeViewModel = new BaseNodeViewModel() { Icon = "Images/icon_module.png", NodeName = LanguageSetting.AIOStringInfo.AddedModule, IsExpanded = true };
            _rootBaseNodeViewModel.Children.CollectionChanged += new NotifyCollectionChangedEventHandler(ModuleTreeAdded_CollectionChanged);
            ModuleTreeAdded.Add(_rootBaseNodeViewModel);
	    }
        /// <summary>
        /// Runs the power check again along the list and blocks the commit at the first module
        /// where the running total goes above zero. Example: board value -1000 and modules drawing
        /// 400 and 700 give -600 and then 100, so the message names the second module's Index and
        /// the dialog stays open.
        /// </summary>
        void OKClick()
        {
            // The board's own consumption value is the start of the running total; a negative
            // value acts as supply that the modules use up.
            int ResidualCur = Convert.ToInt32(CommBoard.deviceAccessPointItem.ModuleInfo.PowerConsumption.Value);
            for (int i = 0; i < _rootBaseNodeViewModel.Children.Count; i++)
			{
                 ModuleInfoTemp md = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                 var aa = useableModules.Where(m => md.ModuleID == m.ModuleID).FirstOrDefault();
                 // A module with negative consumption starts a new total from its own supply, so
                 // modules before it no longer count.
                 if (aa != null && aa.PowerConsumption < 0)
                 {
                     ResidualCur = 0;
                 }
                 // Modules whose ID is not among the useable modules add nothing to the total.
                 if (aa==null)
                 {
                     continue;
                 }
                 ResidualCur = ResidualCur + aa.PowerConsumption;
                 if (ResidualCur>0)
                 {
                     MessageBox.Show(string.Format(AIOStringInfo.NeedPowerModule,md.Index.ToString()));
                     return;
                 }
			}
            // Only when every module passes is the list written back to the board and DialogResult
            // set to true.
            List<ModuleInfoTemp> testadd = GetAddedList();
            CommBoard.UpdateModules(testadd);
            DialogResult = true;
        }

        /// <summary>
        /// The setter also raises CurrentInfo, because that text is built from this value.
        /// </summary>
        public int CurrentResidual
        {
            get
            {
                return currentResidual;
            }
            set
            {
                currentResidual = value;
                RaisePropertyChanged("CurrentResidual");
                RaisePropertyChanged("CurrentInfo");
            }
        }
        public string PowerModuleErr
        {
            get
            {
                return powerModuleErr;
            }
            set
            {
                powerModuleErr = value;
            }
        }
        /// <summary>
        /// Empty while the power balance is not negative; otherwise it returns CalPower's error
        /// text or, if there is none, the deficit followed by the NeedPowerModule text filled with
        /// NeedCurrentSlot.
        /// </summary>
        public string CurrentInfo
        {
            get
            {
                if (CurrentResidual < 0)
                {
                    if (!string.IsNullOrEmpty(PowerModuleErr))
                    {
                        return PowerModuleErr;
                    }
                    return CurrentResidual.ToString() + "/" + string.Format(AIOStringInfo.NeedPowerModule, NeedCurrentSlot.ToString()) + ",";
                }
                return string.Empty;
            }
            set { }
        }
        public string CurrentSelectPowerModuleInfo
        {
            get
            {
                return currentSelectPowerModuleInfo;
            }
            set
            {
                currentSelectPowerModuleInfo = value;
            }
        }
        /// <summary>
        /// 计算功耗信息
        /// </summary>
        public void CalPower()
        {
            // CalPowerModuleInfo runs first and on its own, so the selected node's remaining
            // current is updated even when the loop below returns early.
            CalPowerModuleInfo();
            #region 电源模组错误信息处理
            NeedCurrentSlot = 0;
            PowerModuleErr = string.Empty;
            CurrentSelectPowerModuleInfo = string.Empty;
            List<int> ZList = new List<int>();
            // Same running-total rule as OKClick: start from the board's value, restart at each
            // module with negative consumption, and add each consumption.
            int ResidualCur = Convert.ToInt32(CommBoard.deviceAccessPointItem.ModuleInfo.PowerConsumption.Value);
            int PSuN = 0;
            CurrentResidual = 0;
            for (int i = 0; i < _rootBaseNodeViewModel.Children.Count; i++)
            {
                ModuleInfoTemp md = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                var aa = useableModules.Where(m => md.ModuleID == m.ModuleID).FirstOrDefault();
                if (aa!=null)
                {
                    // A module with negative consumption is reached while the total before it is
                    // already over budget, so the shortfall is reported for the segment before it
                    // and the walk stops.
                    if (aa.PowerConsumption<0&&CurrentResidual<0)
                    {
                        // ZList.Last() is the number of other modules that come before the most
                        // recent module with the LeftBottomModuleInfo icon; 0 selects the text
                        // without a count and any other value is put into
                        // PowerMod_ResidualCurrent.
                        if (i>0&&ZList.Count>0)
                        {
                            if (ZList.Last() == 0)
                            {
                                PowerModuleErr = string.Format(AIOStringInfo.PowerMod_ResidualCurrent_Z, CurrentResidual.ToString()) + "/" + string.Format(AIOStringInfo.NeedPowerModule, NeedCurrentSlot.ToString()) + ",";
                                RaisePropertyChanged("PowerModuleErr");
                                RaisePropertyChanged("CurrentInfo");
                                return;
                            }
                            else
                            {
                                PowerModuleErr = string.Format(AIOStringInfo.PowerMod_ResidualCurrent, ZList.Last(), CurrentResidual.ToString()) + "/" + string.Format(AIOStringInfo.NeedPowerModule, NeedCurrentSlot.ToString()) + ",";
                                RaisePropertyChanged("PowerModuleErr");
                                RaisePropertyChanged("CurrentInfo");
                                return;
                            }
                        }
                        // With no such module found yet, the shortfall is charged to the board
                        // itself (Adapter_ResidualCurrent).
                        if (ZList.Count==0)
                        {
                            PowerModuleErr = string.Format(AIOStringInfo.Adapter_ResidualCurrent, CurrentResidual.ToString()) + "/" + string.Format(AIOStringInfo.NeedPowerModule, NeedCurrentSlot.ToString()) + ",";
                            RaisePropertyChanged("PowerModuleErr");
                            RaisePropertyChanged("CurrentInfo");
                        }
                        return;
                    }
                    // Skips the total only for a module with the LeftBottomModuleInfo icon in the
                    // last position; every other found module updates it, and one with negative
                    // consumption first resets it to zero.
                    if (md.Icon!=AIOStringInfo.LeftBottomModuleInfo||(md.Icon==AIOStringInfo.LeftBottomModuleInfo&&i!=(_rootBaseNodeViewModel.Children.Count-1)))
                    {//电源模组之后不加
                        if (aa.PowerConsumption< 0)
                        {
                            ResidualCur = 0;
                        }
                        ResidualCur = ResidualCur + aa.PowerConsumption;
                    }
                    
                    // Records only the first module index that pushes the total above zero, since
                    // the check requires NeedCurrentSlot to be 0.
                    if (ResidualCur>0 & NeedCurrentSlot==0)
                    {
                        NeedCurrentSlot = md.Index;
                    }
                }
                // Example: board value -1000 and modules drawing 600 and 500 give CurrentResidual
                // 400 and then -100, and NeedCurrentSlot becomes the second module's Index.
                CurrentResidual = 0 - ResidualCur;
                // ZList gets i + 1 - PSuN, the count of other modules before this one. Example:
                // children [A, B, P] with P the first such module at i=2 add 2.
                if (md.Icon == AIOStringInfo.LeftBottomModuleInfo)
                {
                    PSuN++;
                    ZList.Add(i + 1 - PSuN);
                }
                // At the last child, a deficit that remains is reported with the same three cases
                // as above; if there is no deficit, PowerModuleErr stays empty.
                if (i == _rootBaseNodeViewModel.Children.Count-1 && CurrentResidual < 0)
                {
                    if (i > 0 && ZList.Count > 0)
                    {
                        if (ZList.Last() == 0)
                        {
                            PowerModuleErr = string.Format(AIOStringInfo.PowerMod_ResidualCurrent_Z, CurrentResidual.ToString()) + "/" + string.Format(AIOStringInfo.NeedPowerModule, NeedCurrentSlot.ToString()) + ",";
                            RaisePropertyChanged("PowerModuleErr");
                            RaisePropertyChanged("CurrentInfo");
                            return;
                        }
                        else
                        {
                            PowerModuleErr = string.Format(AIOStringInfo.PowerMod_ResidualCurrent, ZList.Last(), CurrentResidual.ToString()) + "/" + string.Format(AIOStringInfo.NeedPowerModule, NeedCurrentSlot.ToString()) + ",";
                            RaisePropertyChanged("PowerModuleErr");
                            RaisePropertyChanged("CurrentInfo");
                            return;
                        }
                    }
                    if (ZList.Count == 0)
                    {
                        PowerModuleErr = string.Format(AIOStringInfo.Adapter_ResidualCurrent, CurrentResidual.ToString()) + "/" + string.Format(AIOStringInfo.NeedPowerModule, NeedCurrentSlot.ToString()) + ",";
                        RaisePropertyChanged("PowerModuleErr");
                        RaisePropertyChanged("CurrentInfo");
                    }
                    return;
                }
            }
            #endregion
        }
        /// <summary>
        /// Works out the current left for the selected power source and puts it in
        /// CurrentSelectPowerModuleInfo. With the root selected, that is the board's supply minus
        /// the modules before the first module with the LeftBottomModuleInfo icon. With such a
        /// module selected, it is that module's supply minus the modules after it up to the next
        /// one. Otherwise it is 0.
        /// </summary>
        public void CalPowerModuleInfo()
        {
            int CurrentRV = 0;//计算电源模组的电流
            int powerindex = 0;
            bool flag = false;
            int powerindexPlus = 0;
            int Sun=0;
            #region 零散信息计算
            // Maps each child position that holds a LeftBottomModuleInfo-icon module to its
            // 1-based order. Example: such modules at positions 0 and 3 give {0:1, 3:2}.
            Dictionary<int, int> powerIndexList = new Dictionary<int, int>();//项目已经添加的电源模组位置及排序
            for (int i = 0; i < _rootBaseNodeViewModel.Children.Count; i++)
            {
                ModuleInfoTemp md = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                if (md.Icon == AIOStringInfo.LeftBottomModuleInfo)
                {
                    Sun=Sun+1;
                    powerIndexList.Add(i, Sun);
                }
            }
            if (_rootBaseNodeViewModel.IsSelected)
            {
                flag = true;
                // The board's value is negated so that a supply becomes a positive amount and each
                // consumption is subtracted from it.
                CurrentRV = 0 - Convert.ToInt32(CommBoard.deviceAccessPointItem.ModuleInfo.PowerConsumption.Value);
                if (powerIndexList.Count > 0)
                {
                    // Position of the first such module; only the children before it are charged
                    // to the board.
                    int im = powerIndexList.FirstOrDefault(l => l.Value == 1).Key;
                    for (int i = 0; i < im; i++)
                    {
                        ModuleInfoTemp childMd = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                        var aa = useableModules.Where(m => childMd.ModuleID == m.ModuleID).FirstOrDefault();
                        if (aa != null)
                        {
                            CurrentRV = CurrentRV - aa.PowerConsumption;
                        }
                    }
                }
                else
                {
                    // With no such module, every child is charged to the board.
                    for (int i = 0; i < _rootBaseNodeViewModel.Children.Count; i++)
                    {
                        ModuleInfoTemp childMd = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                        var aa = useableModules.Where(m => childMd.ModuleID == m.ModuleID).FirstOrDefault();
                        if (aa != null)
                        {
                            CurrentRV = CurrentRV - aa.PowerConsumption;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < _rootBaseNodeViewModel.Children.Count; i++)
                {
                    ModuleInfoTemp md = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                    // Only a selected module with the LeftBottomModuleInfo icon whose ID is in
                    // useableModules starts the count; its negated consumption is the starting
                    // supply.
                    if (md.Icon == AIOStringInfo.LeftBottomModuleInfo && md.IsSelected)
                    {
                            var aa = useableModules.Where(m => md.ModuleID == m.ModuleID).FirstOrDefault();
                            if (aa!=null)
                            {
                                CurrentRV = 0 - aa.PowerConsumption;
                                powerindex = i;
                                flag = true;
                                // Position of the next such module; when there is none,
                                // FirstOrDefault returns a default pair, so the key is 0.
                                powerindexPlus = powerIndexList.FirstOrDefault(l => l.Value == (powerIndexList[i] + 1)).Key;
                            }
                    }
                    // Subtracts the children after SelectIndex, up to the next such module or,
                    // when there is none, to the end. Example: children [P1 -800, A 300, B 200, P2
                    // -800, C 100] with P1 selected give 800 - 300 - 200 = 300.
                    if ((flag && i > SelectIndex && i < powerindexPlus && powerindexPlus > powerindex) || (powerindexPlus == 0 & flag && i > SelectIndex && i < _rootBaseNodeViewModel.Children.Count && SelectIndex != _rootBaseNodeViewModel.Children.Count))
                    {
                        ModuleInfoTemp childMd = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                        var aa = useableModules.Where(m => childMd.ModuleID == m.ModuleID).FirstOrDefault();
                        if (aa != null)
                        {
                            CurrentRV = CurrentRV - aa.PowerConsumption;
                        }
                    }
                    else if (powerindexPlus == 0 & flag && i > SelectIndex && i < _rootBaseNodeViewModel.Children.Count && SelectIndex == _rootBaseNodeViewModel.Children.Count)
                  {
                      ModuleInfoTemp childMd = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                      var aa = useableModules.Where(m => childMd.ModuleID == m.ModuleID).FirstOrDefault();
                      if (aa != null)
                      {
                          CurrentRV = 0 - aa.PowerConsumption;
                      }
                  }
              }
          }
            // With no root or qualifying module selected, the value shown is 0.
            if (!flag)
            {
                CurrentRV = 0;
            }
          #endregion
             CurrentSelectPowerModuleInfo = CurrentRV.ToString();
             RaisePropertyChanged("CurrentSelectPowerModuleInfo");
        }
        /// <summary>
        /// Runs after every add, insert, remove or move on the root's children. Only modules with
        /// ConfigConfirm set are numbered, from 1 in list order; the others keep their Index.
        /// Example: [A confirm, B not, C confirm] gives A=1 and C=2. SelectIndex is then set again,
        /// because the selected node's position may have changed.
        /// </summary>
        void ModuleTreeAdded_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int tempindex = 0;
            for (int i = 0; i < _rootBaseNodeViewModel.Children.Count; i++)
            {
                ModuleInfoTemp md = _rootBaseNodeViewModel.Children[i] as ModuleInfoTemp;
                if (md!=null&&md.ConfigConfirm)
                {
                    md.Index = tempindex + 1;
                    tempindex = md.Index;
                }
            }
            ModuleInfoTemp md2 = this.TreeModulesAddedSelectBaseNodeViewModel as ModuleInfoTemp;
            if (md2!=null)
            {
                SelectIndex = _rootBaseNodeViewModel.Children.IndexOf(md2);
            }
            else
            {
                SelectIndex =_rootBaseNodeViewModel.Children.Count();
            }           
        }
        /// <summary>
        /// Moves the selected module one position down. Modules with the support icon are moved
        /// only if both modules allow their new slots. The enable check makes sure the module is
        /// not last, so physlotnum + 1 is a valid position. CalPower runs even when the move is
        /// blocked.
        /// </summary>
        void DownNodeClick()
        {
            if (DownNodeClickEnable)
            {
                ModuleInfoTemp selectedMd = GetAddedSelectedModule();
                if (selectedMd.Icon.Equals(@"Images/icon_support.png"))
                {
                    int index = selectedMd.Index;
                    int physlotnum = _rootBaseNodeViewModel.Children.IndexOf(selectedMd);
                    // The selected module's slot goes up by one and its neighbour's goes down by
                    // one, so each is checked against the other's slot.
                    if (!CheckSlotNumDoExchange(index, index + 1, physlotnum, physlotnum+1 ))
                    {
                        return;
                    }
                    else
                    {
                        // Move raises CollectionChanged, so Index values are renumbered before the
                        // enable states are raised below.
                        _rootBaseNodeViewModel.Children.Move(physlotnum, physlotnum + 1);
                    }
                }
                else
                {
                    int nodeindex = _rootBaseNodeViewModel.Children.IndexOf(selectedMd);
                    _rootBaseNodeViewModel.Children.Move(nodeindex, nodeindex + 1);
                }
                RaisePropertyChanged(() => UpNodeClickEnable);
                RaisePropertyChanged(() => DownNodeClickEnable);
            }
            CalPower();
        }
        /// <summary>
        /// Returns null when the selection is the root or is not a ModuleInfoTemp.
        /// </summary>
        public ModuleInfoTemp GetAddedSelectedModule()
        {
            return TreeModulesAddedSelectBaseNodeViewModel as ModuleInfoTemp;
        }
        /// <summary>
        /// Mirror of DownNodeClick: UpNodeClickEnable needs a position above 0, so physlotnum - 1
        /// is valid, and only modules with the support icon have their slots checked.
        /// </summary>
        void UpNodeClick()
        {
            if (UpNodeClickEnable)
            {
                ModuleInfoTemp selectedMd = GetAddedSelectedModule();
                if (selectedMd.Icon.Equals(@"Images/icon_support.png"))
                {
                    int index = selectedMd.Index;
                    int physlotnum = _rootBaseNodeViewModel.Children.IndexOf(selectedMd);
                    if (!CheckSlotNumDoExchange(index, index - 1, physlotnum, physlotnum - 1))
                    {
                        return;
                    }
                    else
                    {
                        _rootBaseNodeViewModel.Children.Move(physlotnum, physlotnum - 1);
                    }
                }
                else
                {
                    int nodeindex = _rootBaseNodeViewModel.Children.IndexOf(selectedMd);
                    _rootBaseNodeViewModel.Children.Move(nodeindex, nodeindex - 1);
                }
                RaisePropertyChanged(() => UpNodeClickEnable);
                RaisePropertyChanged(() => DownNodeClickEnable);
            }
            CalPower();
        }
        /// <summary>
        /// Removes the selected module after checking that every module with a higher Index is
        /// allowed one slot lower. The selection then moves to the module that now takes the
        /// removed position, or to the last module when the removed one was last.
        /// </summary>
        void DeleteModuleClick()
        {
            if (TreeModulesAddedSelectBaseNodeViewModel == null)
            {
                return;
            }
            ModuleInfoTemp selectedMd = TreeModulesAddedSelectBaseNodeViewModel as ModuleInfoTemp;
            if (selectedMd!=null)
            {
                int selectadIndex = _rootBaseNodeViewModel.Children.IndexOf(selectedMd);
                // Example: deleting the module at slot 3 checks the modules at 4 and 5 against
                // slots 3 and 4; if either fails, a message is shown and nothing is removed.
                if (_rootBaseNodeViewModel.Children != null && !CheckSlotNumToEnd(selectedMd.Index, -1))
                {
                    return;
                }
                _rootBaseNodeViewModel.Children.Remove(selectedMd);               
                // This runs after Remove, so the handler has already renumbered the remaining
                // modules.
                if (_rootBaseNodeViewModel.Children.Count()>selectadIndex)
                {
                    _rootBaseNodeViewModel.Children[selectadIndex].IsSelected = true;
                }
                else if(_rootBaseNodeViewModel.Children.Count() > 0)
                {
                    _rootBaseNodeViewModel.Children.Last().IsSelected = true;
                }              
            }
            CalPower();
        }
        /// <summary>
        /// Inserts a new ModuleInfoTemp for the module chosen in the available tree at SelectIndex,
        /// which is the selected module's position (so the new one goes before it) or the end when
        /// nothing is selected. Only modules with the support icon are slot-checked first.
        /// </summary>
        void AddModuleClick()
        {
            if (TreeModulesValidSelectedBaseNodeViewModel == null)
            {
                return;
            }
            UseableModule activeModule = TreeModulesValidSelectedBaseNodeViewModel as UseableModule;
            if (activeModule!=null)
            {
                if (activeModule.Icon.Equals(@"Images/icon_support.png")&& _rootBaseNodeViewModel.Children!=null)
                {
                    ModuleInfoTemp selectedMd = TreeModulesAddedSelectBaseNodeViewModel as ModuleInfoTemp;
                    if (selectedMd != null)
                    {
                        // SelectIndex + 1 is used as the starting slot, so existing modules from
                        // there on must accept one slot higher and the new module must accept that
                        // starting slot.
                        if (!CheckSlotNumToEnd(SelectIndex + 1, 1))
                        {
                            return;
                        }   
                    }
                    else
                    {
                        // With nothing selected, the new module is appended, so it takes the slot
                        // after all the existing modules, as an insert takes its position.
                        int total=_rootBaseNodeViewModel.Children.Count();
                        if (!CheckSlotNumToEnd(total + 1, 1))
                        {
                            return;
                        }   
                    }
                }
                // A new node is built each time, so the same available module can be added more
                // than once.
                ModuleInfoTemp mtemp = new ModuleInfoTemp(activeModule.ModuleType, activeModule.ModuleID, activeModule.AllowedInSlots, activeModule.ConfigConfirm) { Description = activeModule.Description };
               _rootBaseNodeViewModel.Children.Insert(SelectIndex, mtemp);              
            }
            CalPower();
        }
        #region 拖拽排序功能
        /// <summary>
        /// Checks whether modules can shift by AddSlot slots. With AddSlot above zero it checks
        /// every module with Index &gt;= StarSlot at Index + AddSlot, and then the module chosen in
        /// the available tree at StarSlot - 1 + AddSlot. Otherwise it checks modules with Index
        /// &gt; StarSlot at Index + AddSlot. It shows a message and returns false at the first
        /// module that fails.
        /// </summary>
        private bool CheckSlotNumToEnd(int StarSlot,int AddSlot)
        {
            if (AddSlot > 0)
            {
                // Index counts only ConfigConfirm modules, so these numbers are slot numbers, not
                // list positions.
                var ModuleInfoTemps = _rootBaseNodeViewModel.Children.Where(a => (a as ModuleInfoTemp).Index >= StarSlot);
                if (ModuleInfoTemps != null && ModuleInfoTemps.Count() > 0)
                {
                    foreach (var n in ModuleInfoTemps)
                    {
                        ModuleInfoTemp md = n as ModuleInfoTemp;
                        int currentIndex = md.Index;
                        if (!CheckSlotNum(currentIndex + AddSlot, md.AllowSlots))
                        {
                            MessageBox.Show(string.Format(AIOStringInfo.Slot_CantMoveTo, currentIndex, md.DisplayName,currentIndex+AddSlot,StringHelper.SlotValidView(md.AllowSlots)));
                            return false;
                        }
                    }                    
                }
                if (TreeModulesValidSelectedBaseNodeViewModel != null)
                {
                    // With AddSlot 1, this checks the new module at StarSlot itself, which is the
                    // slot it will take.
                    int current = StarSlot-1;
                    var tmt = TreeModulesValidSelectedBaseNodeViewModel as UseableModule;
                    if (!CheckSlotNum(current + AddSlot,tmt.AllowedInSlots))
                    {
                        MessageBox.Show(string.Format(AIOStringInfo.AddSlot_CantMoveTo,tmt.NodeName, current + AddSlot, StringHelper.SlotValidView(tmt.AllowedInSlots)));
                        return false;
                    }
                }
                return true;
            }
            else
            {
                // Used with -1 for a delete. With 0, as InitModuleViewModel uses it, each module
                // with Index above StarSlot is checked against the slot it already has.
                var ModuleInfoTemps = _rootBaseNodeViewModel.Children.Where(a => (a as ModuleInfoTemp).Index > StarSlot);
                if (ModuleInfoTemps != null && ModuleInfoTemps.Count() > 0)
                {
                    foreach (var n in ModuleInfoTemps)
                    {
                        ModuleInfoTemp md = n as ModuleInfoTemp;
                        int currentIndex = md.Index;
                        if (!CheckSlotNum(currentIndex + AddSlot, md.AllowSlots))
                        {
                            MessageBox.Show(string.Format(AIOStringInfo.Slot_CantMoveTo, currentIndex, md.DisplayName, currentIndex + AddSlot, StringHelper.SlotValidView(md.AllowSlots)));
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Checks a swap of two neighbouring modules: the first must allow Slot2 and the second
        /// must allow Slot1. A slot number of 0 skips its check, for example when the module moved
        /// up starts at slot 1.
        /// </summary>
        private bool CheckSlotNumDoExchange(int Slot1, int Slot2, int physicalSlot1, int physicalSlot2)
        {
            ModuleInfoTemp md = _rootBaseNodeViewModel.Children[physicalSlot1] as ModuleInfoTemp;
            ModuleInfoTemp md2 = _rootBaseNodeViewModel.Children[physicalSlot2] as ModuleInfoTemp;
            if (!CheckSlotNum(Slot2, md.AllowSlots)&&Slot2!=0)
            {
                 MessageBox.Show(string.Format(AIOStringInfo.Slot_CantMoveTo, Slot1, md.DisplayName, Slot2, StringHelper.SlotValidView(md.AllowSlots)));
                    return false;
            }
            if (!CheckSlotNum(Slot1, md2.AllowSlots) && Slot1 != 0)
                {
                    MessageBox.Show(string.Format(AIOStringInfo.Slot_CantMoveTo, Slot2, md2.DisplayName, Slot1, StringHelper.SlotValidView(md2.AllowSlots)));
                    return false;
                }         
        return true;
        }
        /// <summary>
        /// Tests whether slotNum is allowed by a space-separated slot string. Tokens with '-' are
        /// ranges and the others are single numbers. Example: "1 3-5 8" allows 1, 3, 4, 5 and 8 and
        /// rejects 6. A null, empty or blank string allows nothing.
        /// </summary>
        private bool CheckSlotNum(int slotNum,string allowedInSlots)
        {
            List<AllowValueInt> listAllowSlots = new List<AllowValueInt>();
            int[] intArray=new int[]{};
                string testStrExt = allowedInSlots;
                if (!string.IsNullOrEmpty(testStrExt?.Trim(' ')))
                {
                    // Each range token is split on '-' with empty parts dropped, so a token like
                    // "3-" has one part and is logged as bad instead of being used.
                    string[][] strSRange = testStrExt.Split(' ').Where(s => s.Contains("-")).Select(s => s.Split(new string[] { "-" },StringSplitOptions.RemoveEmptyEntries)).ToArray();
                    foreach (var sr in strSRange)
                    {
                        if (sr.Length == 2)
                        {
                            int STNum1 = Convert.ToInt32(sr[0]);
                            int STNum2 = Convert.ToInt32(sr[1]);
                            // A reversed range is reported to the user and ignored, while the
                            // other tokens are still used.
                            if (STNum1 > STNum2)
                            {
                                MessageBox.Show(string.Format("错误的插槽范围描述：{0}-{1}",STNum1,STNum2));
                                continue;
                            }
                            else
                            {
                                AllowValueInt tempai = listAllowSlots.LastOrDefault();
                                if (tempai != null)
                                {
                                    // Ranges must come in ascending order: a range that starts
                                    // below the end of the last kept range is logged and dropped,
                                    // while one that starts exactly at that end is kept.
                                    if (tempai.LValue>STNum1)
                                    {
                                        LoggerFactory.GetLogger().Warning(string.Format("插槽描述重合，following{0}>FirstSTNum1{1}", tempai.LValue, STNum1));
                                        continue;
                                    }
                                    else
                                    {
                                        listAllowSlots.Add(new AllowValueInt() { LValue = STNum2, SValue = STNum1 });
                                        continue;
                                    }
                                }
                                else
                                {
                                    listAllowSlots.Add(new AllowValueInt() { LValue=STNum2,SValue=STNum1});
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            LoggerFactory.GetLogger().Warning("插槽描述错误："+testStrExt);
                            continue;
                        }
                    }
                    try
                    {
                        // If any single-number token fails to parse, including the empty token
                        // from a double space, the whole array stays empty, so no single numbers
                        // are allowed but the ranges still apply.
                        intArray = testStrExt.Split(' ').Where(s => !s.Contains("-")).Select(s => Convert.ToInt32(s)).ToArray();
                    }
                    catch
                    {
                        LoggerFactory.GetLogger().Warning("插槽描述错误："+testStrExt);
                    }                   
                }
                if (intArray!=null && intArray.Contains(slotNum))
                {
                    return true;
                }
                // Range bounds are inclusive at both ends.
                if (listAllowSlots != null)
                {
                    return listAllowSlots.Any(SlotsRange => (slotNum >= SlotsRange.SValue && slotNum <= SlotsRange.LValue));
                }              
            return false;
        }
        #endregion
        /// <summary>
        /// Changing the added-tree selection refreshes the enable flags and sets SelectIndex to the
        /// module's position. Any selection that is not a ModuleInfoTemp, such as null, sets it to
        /// the child count, so the next add is appended.
        /// </summary>
        public BaseNodeViewModel TreeModulesAddedSelectBaseNodeViewModel
        {
            get
            {
                return _treeModulesAddedSelectBaseNodeViewModel;
            }
            set
            {
                _treeModulesAddedSelectBaseNodeViewModel = value;
                RaisePropertyChanged(() => TreeModulesAddedSelectBaseNodeViewModel);
                RaisePropertyChanged(() => UpNodeClickEnable);
                RaisePropertyChanged(() => DownNodeClickEnable);
                RaisePropertyChanged(() => TempNodeEditable);
                ModuleInfoTemp m = TreeModulesAddedSelectBaseNodeViewModel as ModuleInfoTemp;
                if (m!=null)
                {
                    SelectIndex =_rootBaseNodeViewModel.Children.IndexOf(m);
                }
                else
                {
                    SelectIndex = _rootBaseNodeViewModel.Children.Count();
                }
            }
        }
        /// <summary>
        /// AddModuleEnable depends on this selection, so its change is raised here as well.
        /// </summary>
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
                RaisePropertyChanged(() => AddModuleEnable);    
         }

        }
        /// <summary>
        /// 设备添加定位
        /// </summary>
        public int SelectIndex
        {
            get
            {
                return selectIndex;
            }
            set
            {
                selectIndex = value;
                UpdateSupportedModules();
            }
        }
        /// <summary>
        /// Must run before any command or CalPower, because those read CommBoard. It loads the
        /// board's existing modules, builds useableModules and the grouped ModuleTree from the
        /// board's UseableModules and the GSDPro profile, works out power, copies allowed slots
        /// onto the loaded modules, and then runs a slot check.
        /// </summary>
        public void InitModuleViewModel(CommBoardModel commboard)
        {

            List<ModuleCategory> moduleCategoryList = new List<ModuleCategory>();
            CommBoard = commboard;
            boardname = commboard.DisplayName;
            _rootBaseNodeViewModel.NodeName = commboard.DisplayName;
            _rootBaseNodeViewModel.ToolTip = commboard.ModuleInfo.Description;

            // Each Add raises the renumbering handler; these nodes are marked IsAdded and have no
            // allowed slots until the copy below.
            var modulesTemp = commboard.Modules;
            foreach (var m in modulesTemp)
            {
                _rootBaseNodeViewModel.Children.Add(new ModuleInfoTemp(m.ModuleInfo.ModuleType, m.ModuleID, m.ModuleInfo.ConfigConfirm) { Description = m.ModuleInfo.ModuleType, DisplayName = m.DisplayName, Guid = m.Guid, IsAdded = true });
            }

            if (CommBoard.deviceAccessPointItem.UseableModules!=null)
            {
                foreach (var canUseModule in CommBoard.deviceAccessPointItem.UseableModules)
                {
                    // Entries whose ModuleItemTarget has no match in the profile's module list are
                    // skipped entirely, so they do not appear in either list.
                    var canUseModuleItem = GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.ModuleList.Where(m => m.ID.Equals(canUseModule.ModuleItemTarget)).FirstOrDefault();
                    if (canUseModuleItem!=null)
                    {
                        string ItCategoryString = null;                      
                        // Modules are grouped by the text of their category; all modules without a
                        // category share one group whose Category is null.
                        var theCategory = GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.CategoryList.Where(m => m.ID.Equals(canUseModuleItem.ModuleInfo.CategoryRef)).FirstOrDefault();
                        if (theCategory != null)
                        {
                            ItCategoryString = GSDPro.PubFile._iSo15745Profile.GetTextByTextID(theCategory.TextId);

                            var theCategoryModules = moduleCategoryList.Where(m => m.Category.Equals(ItCategoryString)).FirstOrDefault();
                            if (theCategoryModules != null)
                            {
                                ModuleItemsAndAllowSlot item = new ModuleItemsAndAllowSlot()
                                 {
                                     AllowSlots = canUseModule.AllowedInSlots,
                                     ModuleItem = canUseModuleItem
                                 };
                                theCategoryModules.ModuleItemsAndAllowSlots.Add(item);
                            }
                            else
                            {
                               ModuleCategory it= new ModuleCategory()
                                {
                                    Category = ItCategoryString,
                                    ModuleItemsAndAllowSlots = new List<ModuleItemsAndAllowSlot>()
                                    {
                                        new ModuleItemsAndAllowSlot()
                                        {
                                            AllowSlots=canUseModule.AllowedInSlots,
                                            ModuleItem=canUseModuleItem
                                        }
                                    }
                                };
                                moduleCategoryList.Add(it);
                            }
                        }
                        else
                        {
                            var theCategoryModules=moduleCategoryList.Where(m=>m.Category==null).FirstOrDefault();
                            if (theCategoryModules!=null)
                            {
                                ModuleItemsAndAllowSlot item = new ModuleItemsAndAllowSlot()
                                {
                                    AllowSlots = canUseModule.AllowedInSlots,
                                    ModuleItem = canUseModuleItem
                                };
                                theCategoryModules.ModuleItemsAndAllowSlots.Add(item);
                            }
                            else
                            {
                                 ModuleCategory it= new ModuleCategory()
                                {
                                    Category = ItCategoryString,
                                    ModuleItemsAndAllowSlots = new List<ModuleItemsAndAllowSlot>()
                                    {
                                        new ModuleItemsAndAllowSlot()
                                        {
                                            AllowSlots = canUseModule.AllowedInSlots,
                                            ModuleItem = canUseModuleItem
                                        }
                                    }
                                };
                                moduleCategoryList.Add(it);
                            }
                        }
                        #region 可选模组列表
                        // ModuleIdentNumber is parsed as hexadecimal, and this ID is what every
                        // later lookup by ModuleID compares against.
                        useableModules.Add(new UseableModule(GSDPro.PubFile._iSo15745Profile.GetTextByTextID(canUseModuleItem.ModuleInfo.Name.TextId), Convert.ToUInt32(canUseModuleItem.ModuleIdentNumber, 16), canUseModule.AllowedInSlots, GSDPro.PubFile._iSo15745Profile.GetTextByTextID(canUseModuleItem.ModuleInfo.InfoText.TextId), Convert.ToInt32(canUseModuleItem.ModuleInfo.PowerConsumption.Value),canUseModuleItem.ModuleInfo.ConfigConfirm));
                        #endregion
                    }
                }
            }
            #region 可添加模组显示
            ModuleTree.Clear();
            // The default string ordering puts the null-category group first.
            moduleCategoryList = moduleCategoryList.OrderBy(m => m.Category).ToList();
            foreach (var item in moduleCategoryList)
            {
                // Categorized modules go under a ModuleCate node, which is added only if it has
                // children; modules without a category are added at the top level.
                if (item.Category!= null)
                {
                    ModuleCate mc = new ModuleCate(item.Category);
                    foreach (var md in item.ModuleItemsAndAllowSlots)
                    {
                        mc.Children.Add(new UseableModule(GSDPro.PubFile._iSo15745Profile.GetTextByTextID(md.ModuleItem.ModuleInfo.Name.TextId), Convert.ToUInt32(md.ModuleItem.ModuleIdentNumber, 16), md.AllowSlots, GSDPro.PubFile._iSo15745Profile.GetTextByTextID(md.ModuleItem.ModuleInfo.InfoText.TextId), Convert.ToInt32(md.ModuleItem.ModuleInfo.PowerConsumption.Value),md.ModuleItem.ModuleInfo.ConfigConfirm));
                    }
                    if (mc.Children.Count>0)
                    {
                        ModuleTree.Add(mc);
                    }
                    
                }
                else
                {
                    foreach (var md in item.ModuleItemsAndAllowSlots)
                    {
                        ModuleTree.Add(new UseableModule(GSDPro.PubFile._iSo15745Profile.GetTextByTextID(md.ModuleItem.ModuleInfo.Name.TextId), Convert.ToUInt32(md.ModuleItem.ModuleIdentNumber, 16), md.AllowSlots, GSDPro.PubFile._iSo15745Profile.GetTextByTextID(md.ModuleItem.ModuleInfo.InfoText.TextId), Convert.ToInt32(md.ModuleItem.ModuleInfo.PowerConsumption.Value),md.ModuleItem.ModuleInfo.ConfigConfirm));
                    }
                }
                
            }
            #endregion
            UpdateSupportedModules();
            // CalPower runs before AllowSlots is copied, because the power calculation does not
            // read slots.
            CalPower();
            //添加的模组刷新支持的插槽信息
            if (_rootBaseNodeViewModel.Children!=null)
            {
                // The loaded modules get their allowed slots from the first useable module with
                // the same ID; modules with no match keep what the constructor gave them.
                foreach (BaseNodeViewModel mdtemp in _rootBaseNodeViewModel.Children)
                {
                    ModuleInfoTemp moduleInfoTemp= mdtemp as ModuleInfoTemp;
                    UseableModule ii = useableModules.Where(m => moduleInfoTemp.ModuleID== m.ModuleID).FirstOrDefault();
                    if (ii!=null)
                    {
                        moduleInfoTemp.AllowSlots = ii.AllowedInSlots;
                    }
                }
            }
            // Checks each loaded module above slot 1 against its current slot and shows a message
            // for the first one that breaks its rules; the result is not used, so loading goes on
            // either way.
            CheckSlotNumToEnd(1, 0);                        
        }
        private void UpdateSupportedModules()
        {
           
        }
        public string BoardName
        {
            get
            {
               return boardname;
            }
        }
        public ObservableCollection<BaseNodeViewModel> ModuleTree
        {
            get
            {
                return moduleTree;
            }
            set
            {
                moduleTree = value;
            }
        }
        public ObservableCollection<BaseNodeViewModel> ModuleTreeAdded
        {
            get
            {
                return moduleTreeAdded;
            }
            set
            {
                moduleTreeAdded = value;
            }
        }
        public RelayCommand AddModuleClickCommand
        {
            get
            {
                return addModuleClickCommand;
            }
            set
            {
                addModuleClickCommand = value;
            }
        }
        public RelayCommand DeleteModuleClickCommand
        {
            get
            {
                return deleteModuleClickCommand;
            }
            set
            {
                deleteModuleClickCommand = value;
            }
        }
        public RelayCommand UpNodeClickCommand
        {
            get
            {
                return upNodeClickCommand;
            }
            set
            {
                upNodeClickCommand = value;
            }
        }
        public RelayCommand DownNodeClickCommand
        {
            get
            {
                return downNodeClickCommand;
            }
            set
            {
                downNodeClickCommand = value;
            }
        }

        public RelayCommand OKCommand
        {
            get 
            {
                return okCommand;
            }
            set
            {
                okCommand = value;
            }
        }

        /// <summary>
        /// Each read returns a new command that closes the dialog with a false result.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get { return new RelayCommand(() => { DialogResult = false; }); }
        }
        /// <summary>
        /// False for no selection or the root; IndexOf gives -1 for a node that is not a direct
        /// child, so only a child above position 0 can move up.
        /// </summary>
        public bool UpNodeClickEnable
        {
            get
            {
                if (!TempNodeEditable)
                {
                    return false;
                }
                if (_rootBaseNodeViewModel.Children.IndexOf(TreeModulesAddedSelectBaseNodeViewModel)>0)
                {
                    return true;
                    
                }
                return false;
            }
        }
        /// <summary>
        /// True while the selected node is above the last position, so the Move to index + 1 in
        /// DownNodeClick stays in range.
        /// </summary>
        public bool DownNodeClickEnable
        {
            get
            {
                if (TempNodeEditable)
                {
                    if (_rootBaseNodeViewModel.Children.IndexOf(TreeModulesAddedSelectBaseNodeViewModel) < _rootBaseNodeViewModel.Children.Count - 1)
                    {
                        return true;
                    }
                    
                    return false;
                }
                return false;
            }
        }
        /// <summary>
        /// The root's children in list order, skipping any that are not ModuleInfoTemp; this order
        /// is what OKClick passes to the board.
        /// </summary>
        public List<ModuleInfoTemp> GetAddedList()
        {
            List<ModuleInfoTemp> result = new List<ModuleInfoTemp>();
             foreach (var item in _rootBaseNodeViewModel.Children)
            {
                ModuleInfoTemp info = item as ModuleInfoTemp;
                if (info!=null)
                {
                    result.Add(info);
                }
            }
            return result;
        }
        /// <summary>
        /// True only for a selected leaf module; a category node is not a UseableModule, so it
        /// cannot be added.
        /// </summary>
        public bool AddModuleEnable
        {
            get
            {
                if (this.TreeModulesValidSelectedBaseNodeViewModel==null)
                {
                    return false;
                }
                UseableModule activeModule = this.TreeModulesValidSelectedBaseNodeViewModel as UseableModule;
                if (activeModule!=null)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Shared by both move flags: a null or root selection cannot be moved.
        /// </summary>
        public bool TempNodeEditable
        {
            get
            {
                if (TreeModulesAddedSelectBaseNodeViewModel==null)
                {
                    return false;
                }
                if (TreeModulesAddedSelectBaseNodeViewModel.Equals(_rootBaseNodeViewModel))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// OKClick sets it to true and CancelCommand to false; each change is raised for the view.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }
        /// <summary>
        /// Groups available modules under one category text while InitModuleViewModel builds
        /// ModuleTree; a null Category marks modules without a category.
        /// </summary>
        public class ModuleCategory
        {
            public string Category;
            public List<ModuleItemsAndAllowSlot> ModuleItemsAndAllowSlots;
            public ModuleCategory()
            {
                ModuleItemsAndAllowSlots = new List<ModuleItemsAndAllowSlot>();
            }
        }
        /// <summary>
        /// Pairs a profile module entry with the allowed-slot string the board gives for it, since
        /// the same module can have different slots on different boards.
        /// </summary>
        public class ModuleItemsAndAllowSlot
        {
            public GSDPro.ModuleItem ModuleItem;
            public string AllowSlots;
            public ModuleItemsAndAllowSlot()
            {
                ModuleItem=new ModuleItem();
                AllowSlots = "";
            }
        }
        /// <summary>
        /// Names longer than 30 characters are ignored silently; a ModuleInfoTemp must be selected,
        /// because the result of GetAddedSelectedModule is used without a null check.
        /// </summary>
        public void RenameSelectedModule(string newName)
        {
            if (newName.Length> 30)
            {
                return;
            }
            GetAddedSelectedModule().DisplayName = newName;
        }
    }
}
