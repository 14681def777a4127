/*
 * Holds one module of a communication board: its submodules, its slot position, and the transfers
 * of its configuration, function, process and basic data to and from the device. The SubModules
 * collection is the shared state. Slot checks look up each submodule in
 * ModuleItem.UseableSubmodules and parse its AllowedInSubslots text with CheckSubSlotNum.
 * Collection changes raise a property notification and recompute the board's item addresses. Full
 * transfers open the board port if needed and verify the physical structure. A download then
 * writes function frames for the module and its submodules, then their configuration data, and may
 * restart the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using RenveLix.Tools;
using RenveLix.ViewModel;
using BoxPconn;
using BoxPconn.Model;
using GSDPro;
using LanguageSetting;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace RenveLix.Model
{
    /// <summary>
    /// 模块类型
    /// </summary>
    public partial class ModuleModel : AioBoxbase
    {
        /// <summary>
        /// Backing store of SubModules; its order is the submodule slot order, so position 0 is
        /// 1-based slot 1 in the check methods.
        /// </summary>
        private ObservableCollection<SubmoduleModel> _subModules;
        private ModuleItem _moduleItem;
        /// <summary>
        /// Owning board, supplying endianness, the device handle, the port, the module list used
        /// for slot numbering and the address recomputation.
        /// </summary>
        private readonly CommBoardModel _commboard;

        #region Property
        /// <summary>
        /// 日志
        /// </summary>
        [Browsable(false)]
        public ILog Logger => LoggerFactory.GetLogger();
        /// <summary>
        /// 所属设备
        /// </summary>
        [Browsable(false)]
        public CommBoardModel Commboard => _commboard;
        /// <summary>
        /// 模块ID
        /// </summary>
        [AioDisplay("AIOBoxBase_ID")]
        [PropertyOrder(2)]
        public uint ModuleIDDisplay => _moduleId;
        /// <summary>
        /// 子模块的数量
        /// </summary>
        [PropertyOrder(4)]
        [DisplayName("Module_SubmoduleNum")]
        public int SubmoduleCount => SubModules.Count;
        /// <summary>
        /// 手册中的模块
        /// </summary>
        [Browsable(false)]
        public ModuleItem ModuleItem => _moduleItem;
        /// <summary>
        /// 英文名称
        /// </summary>
        [Browsable(false)]
        public string EnglishName => _moduleItem.ModuleInfo.OrderNumber.Value;
        /// <summary>
        /// 是否大端存储
        /// </summary>
        internal override bool IsBigEndian => _commboard.IsBigEndian;
        /// <summary>
        /// 插槽号
        /// </summary>
        [DisplayName("插槽号")]
        public override byte SlotNum
        {
            // Counts only confirmed modules, so unconfirmed modules before this one do not take a
            // slot number.
            get
            {
                // An unconfirmed module has no slot and reports 0.
                if (!ModuleItem.ModuleInfo.ConfigConfirm)
                {
                    return 0;
                }

                byte returnInt = 0;
                // Walks the board's module list up to and including this module, counting
                // confirmed entries. With modules [A confirmed, B unconfirmed, C confirmed], C
                // gets 2 and A gets 1.
                for (int i = 0; i <= _commboard.Modules.IndexOf(this); i++)
                {
                    if (_commboard.Modules[i].ModuleItem.ModuleInfo.ConfigConfirm)
                        returnInt = (byte)(returnInt + 1);
                }
                return returnInt;
            }
        }
        /// <summary>
        /// 获取设备
        /// </summary>
        public override AIODevice AIoDevice => _commboard.AIoDevice;
        #endregion

        #region PublicMthod
        /// <summary>
        /// 根据指定的手册中的子模块实例化对象
        /// </summary>
        /// <param name="subModuleId">手册中的子模块ID</param>
        public SubmoduleModel AddSubModule(string subModuleId)
        {
            // Looks the ID up in the loaded device description; an unknown ID throws rather than
            // creating an empty submodule.
            SubmoduleItem submoduleItemItem = PubFile._iSo15745Profile.FindSubModuleItem(subModuleId);
            if (submoduleItemItem == null)
            {
                throw (new Exception(string.Format(AIOStringInfo.ErrModuleNotFound, subModuleId)));
            }
            // The new submodule is appended, so it takes the next slot after the existing ones.
            SubmoduleModel submoduleModel = new SubmoduleModel(this, submoduleItemItem);
            SubModules.Add(submoduleModel);
            return submoduleModel;
        }
        /// <summary>  
        /// 检查子模块槽位数  
        /// </summary>  
        /// <param name="submoduleItem">子模块值</param>  
        /// <returns>true:支持，false:不支持</returns>  
        public bool CheckSubSlot(SubmoduleItem submoduleItem)
        {
            // A submodule may be added only if its ID appears as a target in this module's
            // usable-submodule list; the first matching entry supplies the allowed subslots.
            IEnumerable<UseableSubmoduleItemRef> query = ModuleItem.UseableSubmodules.Where(m => submoduleItem.ID == m.SubmoduleItemTarget);

            // 先检查是否支持当前需要添加的设备  
            if (query.Any())
            {
                // The checked value is SubModules.Count + 2, one more than the 1-based position
                // the new submodule would take. With 3 existing submodules it lands at position 4
                // and subslot 5 is checked against AllowedInSubslots.
                if (!CheckSubSlotNum(SubModules.Count() + 2, query.FirstOrDefault().AllowedInSubslots))
                {
                    // The message shows the 1-based position (Count + 1), wrapped on both sides by
                    // the getCheckSubErrString text, together with the readable form of the
                    // allowed subslots.
                    LoggerFactory.GetLogger().Error(DisplayName, string.Format(AIOStringInfo.Subslot_overrun, (getCheckSubErrString() + (SubModules.Count() + 1) + getCheckSubErrString()), query.FirstOrDefault().AllowedInSubslots.SlotValidView_Sub()));
                    return false;
                }
            }
            else
            {
                // An ID missing from UseableSubmodules is rejected and logged, with no slot check.
                LoggerFactory.GetLogger().Error(DisplayName, AIOStringInfo.ModuleNotSupport);
                return false;
            }

            return true;
        }
        /// <summary>  
        /// 检查是否支持子模块  
        /// </summary>  
        /// <param name="submoduleModel">子模块</param>  
        /// <param name="IsUploadOrDownload">是否为上传或下载</param>  
        /// <returns>true:支持，false:不支持</returns>  
        public bool CheckSupportSubModule(SubmoduleModel submoduleModel, bool IsUploadOrDownload)
        {
            // Supported submodules return true at once, with no message; only unsupported ones log
            // and show a dialog.
            IEnumerable<UseableSubmoduleItemRef> query = ModuleItem.UseableSubmodules.Where(m => submoduleModel.SubmoduleItemItem.ID == m.SubmoduleItemTarget);
            // 先检查是否支持当前需要添加的设备  
            if (!query.Any())
            {
                // The error text is the not-supported message plus the submodule name resolved
                // from the description's text table.
                LoggerFactory.GetLogger().Error(DisplayName, AIOStringInfo.ModuleNotSupport + getCheckSubErrString() + PubFile._iSo15745Profile.GetTextByTextID(submoduleModel.SubmoduleItemItem.ModuleInfo.Name.TextId));
                //如果是上传或下载时，当子模块不被支持时，直接报错，不做其它操作
                if (IsUploadOrDownload)
                {
                    // In upload or download mode an unsupported submodule only shows an
                    // information box and fails.
                    MessageBox.Show(AIOStringInfo.ModuleNotSupport + getCheckSubErrString() + PubFile._iSo15745Profile.GetTextByTextID(submoduleModel.SubmoduleItemItem.ModuleInfo.Name.TextId), AIOStringInfo.Tips);
                    return false;
                }
                else
                {
                    //如果是更新json时，当子模块不被支持时，将进行提示
                    if (MessageBox.Show(AIOStringInfo.ModuleNotSupport + getCheckSubErrString() + PubFile._iSo15745Profile.GetTextByTextID(submoduleModel.SubmoduleItemItem.ModuleInfo.Name.TextId) + System.Environment.NewLine + AIOStringInfo.WhetherToContinue, AIOStringInfo.Tips,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // In the other mode the user's Yes lets the unsupported submodule through;
                        // No rejects it.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>  
        /// 检查子模块移动或插入位置后，后面的子模块  
        /// 移动或插入位置后，后面的子模块是否和现在所选设备支持 
        /// </summary>  
        /// <param name="StarSlot">起始槽位</param>  
        /// <param name="AddSlot">增加的槽位数</param>  
        /// <returns>true:支持，false:不支持</returns>  
        public bool CheckSubSlotNumToEnd(int StarSlot, int AddSlot)
        {
            // Selects every submodule whose 1-based position is at or after StarSlot, that is,
            // those shifted by a move or insert starting there.
            IEnumerable<SubmoduleModel> query = SubModules.Where(a => SubModules.IndexOf(a) + 1 >= StarSlot);
            if (query != null)
            {
                // Stops at the first submodule that fails; submodules after it are not checked.
                foreach (SubmoduleModel SubModule in query)
                {
                    //如果是上传或下载时，当子模块不被支持时，直接报错，不做其它操作
                    if (!CheckSupportSubModule(SubModule, true))
                    {
                        return false;
                    }
                    else
                    {
                        // SlotNum here is the current 1-based position, shadowing the module
                        // property of the same name.
                        int SlotNum = SubModules.IndexOf(SubModule) + 1;
                        UseableSubmoduleItemRef query2 = ModuleItem.UseableSubmodules.Where(m => SubModule.SubmoduleItemItem.ID == m.SubmoduleItemTarget).FirstOrDefault();
                        // Checks the shifted subslot, position + 1 + AddSlot. With StarSlot 2 and
                        // AddSlot 1, the submodule at position 3 is checked at 5, and the message
                        // reports a move from 3 to 4.
                        if (!(CheckSubSlotNum(SlotNum + 1 + AddSlot, query2.AllowedInSubslots)))
                        {
                            MessageBox.Show(string.Format(AIOStringInfo.Subslot_CantMoveTo,SlotNum,SubModule.DisplayName , SlotNum + AddSlot , query2.AllowedInSubslots.SlotValidView_Sub()));
                            return false;
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>  
        /// 检查子模块交换位置  
        /// </summary>  
        /// <param name="Slot1">槽位1</param>  
        /// <param name="Slot2">槽位2</param>  
        /// <returns>true:支持，false:不支持</returns>  
        public bool CheckSubSlotNumDoExchange(int Slot1, int Slot2)
        {
            // Slot1 and Slot2 are 1-based positions in SubModules; a value outside 1..Count throws
            // from the indexer.
            SubmoduleModel SubModules1 = SubModules[(Slot1 - 1)];
            SubmoduleModel SubModules2 = SubModules[(Slot2 - 1)];
            // If a submodule is not listed in UseableSubmodules, FirstOrDefault returns null and
            // the exchange is reported as unsupported.
            UseableSubmoduleItemRef query1 = ModuleItem.UseableSubmodules.Where(m => SubModules1.SubmoduleItemItem.ID == m.SubmoduleItemTarget).FirstOrDefault();
            UseableSubmoduleItemRef query2 = ModuleItem.UseableSubmodules.Where(m => SubModules2.SubmoduleItemItem.ID == m.SubmoduleItemTarget).FirstOrDefault();
            // If either submodule is unlisted, the upload/download form of the support check shows
            // the message and returns false.
            if (query1 == null || query2 == null)
            {
                return CheckSupportSubModule(SubModules1, true) && CheckSupportSubModule(SubModules2, true);
            }

            // 检查设备是否支持交换设备  
            if (!(CheckSubSlotNum(Slot2 + 1, query1.AllowedInSubslots)))
            {
                MessageBox.Show(string.Format(AIOStringInfo.Subslot_CantMoveTo,Slot1, SubModules1.DisplayName , Slot2 , query1.AllowedInSubslots.SlotValidView_Sub()));
                return false;
            }
            if (!(CheckSubSlotNum(Slot1 + 1, query2.AllowedInSubslots)))
            {
                MessageBox.Show(string.Format(AIOStringInfo.Subslot_CantMoveTo,Slot2, SubModules2.DisplayName , Slot1 , query2.AllowedInSubslots.SlotValidView_Sub()));
                return false;
            }
            return true;
        }
        /// <summary>  
        /// 检查子模块槽位数  
        /// </summary>  
        /// <param name="slotNum">槽位号</param>  
        /// <param name="allowedInSlots">允许的槽位</param>  
        /// <returns>true:支持，false:不支持</returns>  
        private bool CheckSubSlotNum(int slotNum,string allowedInSlots)
        {
            // Ranges parsed from dashed tokens, each with an inclusive start and end.
            List<AllowValueInt> AllowValuesIntList = new List<AllowValueInt>();
            // Single allowed values; stays empty when the text is blank or any single token fails
            // to convert.
            int[] AllowValuesInt = new int[0];

            // Null, empty or all-space text leaves both lists empty, so every slot is rejected.
            if (string.IsNullOrEmpty(allowedInSlots?.Trim(' ')))
            {
            }
            else
            {
                // Splits on single spaces and keeps dashed tokens as start/end pairs. "2 4-6 9"
                // yields one pair ("4","6"), and the single values come from the later split.
                var valuesTemp = allowedInSlots.Split(' ').Where(s => s.Contains("-")).Select(s => s.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                foreach (var rangeBounds in valuesTemp)
                {
                    // A token such as "4-" or "4-5-6" does not give exactly two parts; it is
                    // logged and skipped.
                    if (rangeBounds.Length == 2)
                    {
                        int aa = Convert.ToInt32(rangeBounds[0]);
                        int bb = Convert.ToInt32(rangeBounds[1]);
                        // Reversed ranges like "6-4" are logged and ignored.
                        if (aa > bb)
                        {
                            LoggerFactory.GetLogger().Error(DisplayName, string.Format("{0}-{1} Check range.", aa, bb));
                            continue;
                        }
                        // Each range must start at or after the previous accepted range's end; a
                        // range starting before it is logged and dropped.
                        AllowValueInt lastRange = AllowValuesIntList.LastOrDefault();
                        if (lastRange != null)
                        {
                            // Only the immediately previous accepted range is compared, so "1-3
                            // 5-7 2-4" drops "2-4" because 7 > 2.
                            if (lastRange.LValue > aa)
                            {
                                LoggerFactory.GetLogger().Error(DisplayName, string.Format("{0} {1} Check extent.", lastRange.LValue, aa));
                                continue;
                            }
                            else
                            {
                                AllowValuesIntList.Add(new AllowValueInt { SValue = aa, LValue = bb });
                            }
                        }
                        else
                        {
                            AllowValuesIntList.Add(new AllowValueInt { SValue = aa, LValue = bb });
                        }
                    }
                    else
                    {
                        LoggerFactory.GetLogger().Error(DisplayName, "Undefined range " + allowedInSlots);
                        continue;
                    }
                }
                // A single conversion failure discards all single values, leaving only the ranges
                // in effect.
                try
                {
                    // Takes every token without a dash as a number; an empty token from doubled
                    // spaces also fails conversion here.
                    AllowValuesInt = allowedInSlots.Split(' ').Where(s => !s.Contains("-")).Select(s => Convert.ToInt32(s)).ToArray();
                }
                catch
                {
                    LoggerFactory.GetLogger().Error(DisplayName, "Undefined number " + allowedInSlots);
                }
            }
            // For "2 4-6 9", slot 2 or 9 matches here; slot 5 falls through to the range test.
            if (AllowValuesInt != null && AllowValuesInt.Contains(slotNum))
            {
                return true;
            }
            // Range bounds are inclusive: slot 5 matches 4-6, while slot 3 matches nothing and the
            // method returns false.
            if(AllowValuesIntList != null && AllowValuesIntList.Any(SlotsRange => (slotNum >= SlotsRange.SValue) && (slotNum <= SlotsRange.LValue)))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region PublicProperty
        /// <summary>
        /// 模块拥有的子模块
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<SubmoduleModel> SubModules
        {
            // SubmoduleCount and the slot checks read this collection directly.
            get { return _subModules; }
            private set { _subModules = value; }
        }
        #endregion

        /// <summary>
        /// Inclusive slot range parsed from an "a-b" token in AllowedInSubslots.
        /// </summary>
        public class AllowValueInt
        {
            /// <summary>
            /// Range start (a).
            /// </summary>
            public int SValue { get; set; }
            /// <summary>
            /// Range end (b); accepted ranges keep it at least as large as SValue.
            /// </summary>
            public int LValue { get; set; }
        }
         #region PublicMthod
        /// <summary>
        /// 通知子模块发生了变化
        /// </summary>
        public void Submodules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The property notification is raised before the board recomputes item addresses.
            DoSubmodules_CollectionChanged();
            UpdateItemAddress();
        }
        /// <summary>
        /// SubModules 的处理操作
        /// </summary>
        public void DoSubmodules_CollectionChanged()
        {
            // Notifies bindings of SubModules, which also covers the derived SubmoduleCount
            // display.
            RaisePropertyChanged(() => this.SubModules);
        }

        /// <summary>
        /// Addresses are recomputed across the whole board, because moving a submodule here can
        /// shift addresses in later modules.
        /// </summary>
        private void UpdateItemAddress()
        {
            _commboard.UpdateItemAddress();
        }

        public void UpdateModules(List<SubModuleInfoTemp> subModuletemps)
        {
            // Detaches the change handler so each insert, move and removal below does not trigger
            // its own address recomputation. Removing a handler that is not attached has no
            // effect.
            SubModules.CollectionChanged -= Submodules_CollectionChanged;

            // Rebuilds the order from the incoming list: entry i ends up at position i.
            for (int i = 0; i < subModuletemps.Count; i++)
            {
                var subModuletemp = subModuletemps[i];
                // An entry without a Guid is a new submodule, created from its module ID at
                // position i.
                if (string.IsNullOrEmpty(subModuletemp.Guid))
                {
                    // The name is set through the backing field, so no property change is raised
                    // for it here.
                    var insertModule = this.InsertModule(i, subModuletemp.ModuleIDString);
                    if (!string.IsNullOrEmpty(subModuletemp.DisplayName))
                    {
                        insertModule._displayName = subModuletemp.DisplayName;
                    }
                }
                else
                {
                    // An entry whose Guid matches no current submodule is skipped and fills no
                    // position.
                    var module = this.FindModule(subModuletemp.Guid);
                    if (module != null)
                    {
                        if (!string.IsNullOrEmpty(subModuletemp.DisplayName))
                        {
                            module._displayName = subModuletemp.DisplayName;
                        }
                        // Moves the existing submodule to position i. Matched and new submodules
                        // therefore collect at the front, and unmatched old ones drift to the end.
                        this.SubModules.Move(this.SubModules.IndexOf(module), i);
                    }
                }
            }

            // Everything beyond the incoming count is removed from the end. With [X, Y, Z] and
            // entries {Guid of Z, new N}, the list becomes [Z, N, X, Y], and 2 entries are
            // removed, leaving [Z, N].
            int removeCount = this.SubModules.Count - subModuletemps.Count;

            for (int i = 0; i < removeCount; i++)
            {
                this.SubModules.RemoveAt(this.SubModules.Count - 1);
            }

            // Reattaches the handler, then does the single address update and notification the
            // detached changes skipped.
            SubModules.CollectionChanged += Submodules_CollectionChanged;
            UpdateItemAddress();

            RaisePropertyChanged(() => this.SubModules);
        }

        public SubmoduleModel FindModule(string guid)
        {
            // Matches by Guid with Equals; returns the first match, or null when none exists.
            IEnumerable<SubmoduleModel> query = this.SubModules.Where(m => m.Guid.Equals(guid));
            if (query.Any())
                return query.FirstOrDefault();
            return null;
        }

        /// <summary>
        /// 开启状态
        /// </summary>
        [Browsable(false)]
        public bool IsOpened => AIoDevice.IsOpened;

        /// <summary>
        /// Creates a submodule from the description item and inserts it at index, shifting later
        /// submodules one position back.
        /// </summary>
        public SubmoduleModel InsertModule(int index, string moduleId)
        {
            SubmoduleItem submoduleItemItem = PubFile._iSo15745Profile.FindSubModuleItem(moduleId);
            SubmoduleModel submoduleModel = new SubmoduleModel(this, submoduleItemItem);
            SubModules.Insert(index, submoduleModel);
            return submoduleModel;
        }

        /// <summary>
        /// 异步上传模块内的所有配置信息(包括子模块)
        /// </summary>
        public Task UploadAllParamsAsync()
        {
            // Runs the upload on a thread-pool task. Exceptions fault the returned task rather
            // than reaching the caller directly.
            return Task.Factory.StartNew(() =>
            {
                #region 打开端口

                var action = new Action(() =>
                {
                    try
                    {
                        // When the port was closed, it is opened for this upload and released
                        // afterwards. An already open port is left open on success.
                        if (!IsOpened)
                        {
                            _commboard.OpenPort();
                            this.DoUploadAllParams();
                            _commboard.Dispose();
                        }
                        else
                        {
                            DoUploadAllParams();
                        }
                    }
                    catch (Exception)
                    {
                        // On any failure the board is disposed, even if the port was open before,
                        // and the exception is rethrown into the task.
                        _commboard.Dispose();
                        throw;
                    }
                });
                action.Invoke();
                #endregion
            });
        }

        /// <summary>
        /// 异步下载模块内的所有配置信息(包括子模块)
        /// </summary>
        public Task DownloadAllParamsAsync()
        {
            // Same port handling as UploadAllParamsAsync, but the body runs the full download
            // sequence.
            return Task.Factory.StartNew(() =>
            {
                #region 打开端口

                var action = new Action(() =>
                {
                    try
                    {
                        // Opens and later releases the port only when it was not already open.
                        if (!IsOpened)
                        {
                            _commboard.OpenPort();
                            this.DoDownloadAllParams();
                            _commboard.Dispose();
                        }
                        else
                        {
                            DoDownloadAllParams();
                        }
                    }
                    catch (Exception)
                    {
                        // Failure disposes the board regardless of its earlier state, then
                        // rethrows.
                        _commboard.Dispose();
                        throw;
                    }
                });
                action.Invoke();
                #endregion
            });
        }

        #region 配置信息


        /// <summary>
        /// 下载模块内的配置信息
        /// </summary>
        public override void DownloadParams()
        {
            try
            {
                // Unconfirmed modules are skipped silently, with no error and no transfer.
                if (ModuleInfo.ConfigConfirm)
                {
                    if (!AIoDevice.IsOpened)
                        throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                    // Writes the module's own configuration block at its slot, with 0 as the
                    // module-level position; the data comes from the virtual submodule item.
                    AIoDevice.SetConfigsDatas(this.SlotNum, 0, this.ModuleID, this.SubModuleID, this.VirtualSubmoduleItem.ConfigDatas);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 上传模块内的配置信息
        /// </summary>
        public override void UploadParams()
        {
            try
            {
                if (ModuleInfo.ConfigConfirm)
                {
                    if (!AIoDevice.IsOpened)
                        throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                    // Reads back exactly as many bytes as the current ConfigDatas holds, and
                    // replaces the array with the device's data.
                    this.VirtualSubmoduleItem.ConfigDatas = AIoDevice.GetConfigsDatas((uint)this.SlotNum, this.ModuleID, 0, this.SubModuleID, (uint)this.VirtualSubmoduleItem.ConfigDatas.Length);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region 下载操作
        /// <summary>
        /// 下载模块内的实时数据
        /// </summary>
        public override void DownloadProcessParams()
        {
            try
            {
                // Nothing is written for an unconfirmed module, and the port is not touched.
                if (ModuleInfo.ConfigConfirm)
                {
                    // Opens the port just for this write when needed and releases it afterwards.
                    if (!IsOpened)
                    {
                        Commboard.OpenPort();
                        this.DoDownloadProcess();
                        Commboard.Dispose();
                    }
                    else
                    {
                        this.DoDownloadProcess();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one from opening the port, disposes the board before
                // rethrowing.
                Commboard.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 下载模块内的实时数据
        /// </summary>
        public void DoDownloadProcess()
        {
            // Writes only when the item, its IoData and its OutputDatas all exist; the bytes sent
            // come from OutputDatasTemp, sized by the OB8 to OB64 counts.
            if (this.VirtualSubmoduleItem?.IoData?.OutputDatas != null)
                AIoDevice.WriteProcessDatas((uint)this.SlotNum, 0, this.ModuleID, this.SubModuleID, this.VirtualSubmoduleItem.IoData.OB8Count, this.VirtualSubmoduleItem.IoData.OB16Count, this.VirtualSubmoduleItem.IoData.OB32Count, this.VirtualSubmoduleItem.IoData.OB64Count, this.VirtualSubmoduleItem.IoData.OutputDatasTemp);
        }
        #endregion

        #region 上传操作
        /// <summary>
        /// 上传模块内的实时数据
        /// </summary>
        public override void UploadProcessParams()
        {
            try
            {
                if (ModuleInfo.ConfigConfirm)
                {
                    if (!AIoDevice.IsOpened)
                        throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                    // A module without I/O data has nothing to read, and returns after the
                    // open-port check.
                    if (this.VirtualSubmoduleItem.IoData == null)
                        return;
                    // Requests inputs and outputs together, sized by the IB and OB counts of the
                    // module's I/O description.
                    var ProcessDatas = AIoDevice.ReadProcessDatas(this.SlotNum, 0, this.ModuleID, this.SubModuleID, this.VirtualSubmoduleItem.IoData.IB8Count, this.VirtualSubmoduleItem.IoData.IB16Count, this.VirtualSubmoduleItem.IoData.IB32Count, this.VirtualSubmoduleItem.IoData.IB64Count, this.VirtualSubmoduleItem.IoData.OB8Count, this.VirtualSubmoduleItem.IoData.OB16Count, this.VirtualSubmoduleItem.IoData.OB32Count, this.VirtualSubmoduleItem.IoData.OB64Count);
                    // Only parts the device actually returned replace the stored data; a null part
                    // keeps the previous values.
                    if (ProcessDatas.InputDatas != null)
                        this.VirtualSubmoduleItem.IoData.InputDatas = ProcessDatas.InputDatas;
                    if (ProcessDatas.OutputDatas != null)
                        this.VirtualSubmoduleItem.IoData.OutputDatas = ProcessDatas.OutputDatas;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region 功能信息
        /// <summary>
        /// 下载功能信息
        /// </summary>
        public override void DownloadFunction()
        {
            try
            {
                if (ModuleInfo.ConfigConfirm)
                {
                    if (!AIoDevice.IsOpened)
                        throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                    // The module count is the one of the start and finish frames (confirmCount + 1,
                    // the board included); the submodule count is sent with + 1 for the module's own
                    // entry alongside its submodules. Without IoData, every I/O byte count is sent as
                    // zero.
                    if (this.VirtualSubmoduleItem.IoData != null)
                        AIoDevice.WriteFunctionDatas((uint)(Commboard.confirmCount + 1), this.SlotNum, this.ModuleID, this.DisplayNameByte32, (uint)(SubModules.Count + 1), 0, this.SubModuleID, this.DisplayNameByte32, this.VirtualSubmoduleItem.IoData.IB8Count, this.VirtualSubmoduleItem.IoData.IB16Count, this.VirtualSubmoduleItem.IoData.IB32Count, this.VirtualSubmoduleItem.IoData.IB64Count, this.VirtualSubmoduleItem.IoData.OB8Count, this.VirtualSubmoduleItem.IoData.OB16Count, this.VirtualSubmoduleItem.IoData.OB32Count, this.VirtualSubmoduleItem.IoData.OB64Count, (uint)this.VirtualSubmoduleItem.ConfigDatas.Length);
                    else
                        AIoDevice.WriteFunctionDatas((uint)(Commboard.confirmCount + 1), this.SlotNum, this.ModuleID, this.DisplayNameByte32, (uint)(SubModules.Count + 1), 0, this.SubModuleID, this.DisplayNameByte32, 0, 0, 0, 0, 0, 0, 0, 0, (uint)this.VirtualSubmoduleItem.ConfigDatas.Length);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 读取功能信息
        /// </summary>
        public override BladeIOFunctionDataStruct UploadFunction()
        {
            // Unlike the other transfers, this read does not check ConfigConfirm, so an
            // unconfirmed module queries slot 0.
            try
            {
                if (!AIoDevice.IsOpened)
                    throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                // Reads function info for this slot at position 0, the module itself rather than a
                // submodule.
                return AIoDevice.GetModuleFunctionInfo((uint)this.SlotNum, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region 基础信息
        /// <summary>
        /// 读取基础信息
        /// </summary>
        public override BladeIOBasicInfoDataStruct UploadBasicInfo()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                    throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                // Requires an open device; reads basic info by slot and module ID, with no
                // ConfigConfirm check.
                return AIoDevice.GetModuleBasicInfo((uint)this.SlotNum, this.ModuleID);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #endregion


        #region PrivateMthod

        /// <summary>
        /// 上传模块内的所有配置信息(包括子模块)
        /// </summary>
        private void DoUploadAllParams()
        {
            try
            {
                #region 验证模块
                // Blocks on the board's structure comparison for this module; a mismatch aborts
                // before any data is read.
                if (!this._commboard.IsDeviceMatchPhysicsSAsync(this).GetAwaiter().GetResult())
                {
                    throw (new Exception(AIOStringInfo.ErrModuleStruct));
                }
                #endregion

                Logger.Info(AIOStringInfo.Upload, AIOStringInfo.StartUpload);
                #region 上传模块
                // The module's own configuration is read first, then each submodule's in slot
                // order.
                UploadParams();
                #endregion

                #region 子模块
                // The first submodule that fails ends the upload; later submodules keep their old
                // data.
                foreach (SubmoduleModel submodel in this.SubModules)
                {
                    try
                    {
                        submodel.UploadParams();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                #endregion
                Logger.Info(AIOStringInfo.Upload, AIOStringInfo.UploadFinish);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 下载模块内的所有配置信息(包括子模块)
        /// </summary>
        private void DoDownloadAllParams()
        {
            try
            {
                #region 验证模块
                // The structure must match the physical device before anything is written.
                if (!this.Commboard.IsDeviceMatchPhysicsSAsync(this).GetAwaiter().GetResult())
                {
                    throw (new Exception(AIOStringInfo.ErrModuleStruct));
                }
                #endregion
                Logger.Info(AIOStringInfo.Download, AIOStringInfo.StartDownloadFunction);
                #region 写功能信息
                // Function frames are bracketed by the board's start and finish calls: the
                // module's frame first, then one per submodule in slot order.
                Commboard.StarWriteFunction();
                #region 模块
                DownloadFunction();
                #endregion
                #region 子模块
                foreach (SubmoduleModel submodel in this.SubModules)
                {
                    submodel.DownloadFunction();
                }
                #endregion
                // The function block is finished before any configuration data is written.
                Commboard.FinishWriteFunction();
                #endregion
                Logger.Info(AIOStringInfo.Download, string.Format(AIOStringInfo.DownloadModuleConfigData, ""));
                #region 写配置信息
                #region 模块
                // Configuration data follows the same order, module first and then submodules; a
                // failure stops the remaining writes.
                DownloadParams();
                #endregion
                #region 子模块
                foreach (SubmoduleModel submodel in this.SubModules)
                {
                    try
                    {
                        submodel.DownloadParams();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                #endregion
                // The board's finish call decides whether a restart follows; the device is
                // restarted only when it returns true.
                if (this.Commboard.FinishWriteConfig())
                {
                    this.Commboard.RestartDevice();
                    Logger.Info(AIOStringInfo.Download, AIOStringInfo.MsgConfigDownloadAndRestart);
                }
                #endregion
                Logger.Info(AIOStringInfo.Download, AIOStringInfo.DownloadFinish);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

    }


}
