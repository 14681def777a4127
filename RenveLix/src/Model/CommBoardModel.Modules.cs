/*
 * Keeps a communication board's connection settings and its ordered list of plugged-in modules,
 * and checks module placement against the coupler's useable-module list. The interface, port and
 * IP setters validate input and push accepted values into `AIoDevice.ComStream`, which `OpenPort`
 * then uses. Placement checks all look up a module in `deviceAccessPointItem.UseableModules` and
 * pass its `AllowedInSlots` text to `CheckSlotNum`, which parses single slots and ranges.
 * `UpdateModules` rebuilds `Modules` from a saved list with the collection-changed handler
 * detached, then recomputes item addresses once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using LanguageSetting;
using System.Windows.Interop;
using GSDPro;
using RenveLix.Tools;
using BoxPconn;
using RenveLix.ViewModel;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace RenveLix.Model
{
    public partial class CommBoardModel : AioBoxbase
    {
        /// <summary>
        /// The stored interface depends on `ConfigTCP`: when it is true any value is kept and the
        /// stream is put in serial mode only for the serial-port string; when false the value is
        /// forced to serial port. The change notification is raised even when the requested value
        /// was replaced.
        /// </summary>
        [DisplayName("PortSelect")]
        [PropertyOrder(7)]
        public string SelectInterface
        {
            get => _selectInterface;
            set
            {
                if (ConfigTCP)
                {
                    _selectInterface = value;
                    AIoDevice.ComStream.InterfaceIsSerialPort = value == AIOStringInfo.SerialPort;
                }
                else
                {
                   // Only an explicit Ethernet request is logged; any other rejected value is
                   // replaced with serial port without a warning.
                   if(value == AIOStringInfo.Ethernet)
                        Logger.Warning(DisplayName, AIOStringInfo.NotSupportTCPConfig);
                    _selectInterface = AIOStringInfo.SerialPort;
                    AIoDevice.ComStream.InterfaceIsSerialPort = true;
                }
                this.RaisePropertyChanged(() => SelectInterface);
            }
        }

        /// <summary>
        /// Bounds are inclusive: 200 and 20000 are accepted, while 199.9 or 20001 throw. No change
        /// notification is raised.
        /// </summary>
        [PropertyOrder(9)]
        [DisplayName("RefreshPeriod")]
        public double RefreshPeriod
        {
            get => refreshPeriod;
            set
            {
                if (value < 200)
                    throw new Exception("200-20000");
                if (value > 20000)
                    throw new Exception("200-20000");
                refreshPeriod = value;
            }
        }

        public override byte SlotNum => _slotNum;
        public override AIODevice AIoDevice => _aioDevice;
        #region PropertyGrid
        /// <summary>
        /// The value is uppercased only for validation, and the original casing is what gets stored
        /// and sent to the stream.
        /// </summary>
        [DisplayName("Commboard_COM")]
        [PropertyOrder(9)]
        public string PortName
        {
            get => _portName;
            set
            {
                if (value == null)
                    return;
                // While the serial port is open, a new name is ignored without error, so the open
                // port and the stored name stay the same. `&` evaluates both operands.
                if (SelectInterface == AIOStringInfo.SerialPort & IsOpened)
                    return;
                var port = value.ToUpper();
                // The text must be at least four characters and begin with COM; "COM" alone or
                // "LPT1" fails here.
                if (port.Length < 4 || port.StartsWith("COM") == false)
                    throw new Exception(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(19964));
                try
                {
                    // The digits after COM must parse as a byte, so "COM3" and "COM255" pass while
                    // "COM256" or "COMA" fail.
                    var v = port.Substring(3);
                    try
                    {
                        Byte.Parse(v);
                    }
                    catch (Exception)
                    {
                        // The rethrown parse error lands in the outer catch, so every parse
                        // failure ends as the same exception as the prefix check.
                        throw;
                    }
                }
                catch
                {
                    throw new Exception(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(19964));
                }
                // The value is stored and announced before it is copied to the stream, so a
                // binding sees the new name first.
                _portName = value;
                this.RaisePropertyChanged(() => PortName);
                AIoDevice.ComStream.PortName = value;
            }
        }

        /// <summary>
        /// Unlike `PortName`, an invalid address is dropped without an exception, and the previous
        /// address stays in place.
        /// </summary>
        [DisplayName("Commboard_IP")]
        [PropertyOrder(8)]
        public string IPAddress
        {
            get => _ipAddress;
            set
            {
                if (value == null)
                    return;
                Regex reg = new Regex(@"^((2(5[0-5]|[0-4]\d))|[0-1]?\d{1,2})(\.((2(5[0-5]|[0-4]\d))|[0-1]?\d{1,2})){3}$");
                if (value != "" && reg.IsMatch(value))
                {
                    _ipAddress = value;
                    this.RaisePropertyChanged(() => IPAddress);
                    AIoDevice.ComStream.DeviceIP = value;
                }
            }
        }

        [Browsable(false)]
        public ObservableCollection<ModuleModel> Modules { get => _submodules; private set => _submodules = value; }
        [Browsable(false)]
        public List<string> ModuleResidualCurrentList { get => _portList; set => _portList = value; }


        #endregion

        /// <summary>
        /// Looks the ID up in the loaded profile and appends the new module at the end of
        /// `Modules`. An ID not present in the profile throws instead of adding anything.
        /// </summary>
        public ModuleModel AddModule(uint moduleId)
        {
            var m = PubFile._iSo15745Profile.FindModuleItem(moduleId);
            if (m == null)
                throw new Exception(String.Format(AIOStringInfo.ErrModuleNotFound, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(7726) + moduleId.ToString(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(7852))));
            var module = new ModuleModel(this, m);
            Modules.Add(module);
            return module;
        }
        public ModuleModel AddModule(string moduleId)
        {
            // The text is read as hexadecimal, so "1A" becomes 26.
            var id = Convert.ToUInt32(moduleId, 16);
            return AddModule(id);
        }

        #region Add ,Move and Delete

        /// <summary>
        /// Runs two checks before a module is added. The slot check uses `confirmCount + 1` as the
        /// candidate slot. The power check adds the coupler's consumption and each module's
        /// consumption in order and fails as soon as the running total is above zero.
        /// </summary>
        public bool CheckSlotAndPower(ModuleItem moduleItem)
        {
            //检查槽占用
            var useableModuleItemRefs = (from t in deviceAccessPointItem.UseableModules where t.ModuleItemId == moduleItem.ModuleIdentiy select t);
            if (useableModuleItemRefs.Any())
            {
                // Only the first useable-module entry for this ID supplies the allowed-slot text.
                if (!CheckSlotNum(confirmCount + 1, useableModuleItemRefs.FirstOrDefault().AllowedInSlots))
                {
                    LoggerFactory.GetLogger().Error(DisplayName, string.Format(AIOStringInfo.Slot_overrun, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + (confirmCount + 1).ToString() + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566), btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + StringHelper.SlotValidView(useableModuleItemRefs.FirstOrDefault().AllowedInSlots) + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566)));
                    return false;
                }
            }
            else
            {
                LoggerFactory.GetLogger().Error(DisplayName, AIOStringInfo.CouplerNotSupport);
                return false;
            }

            //检查供电
            int pw = deviceAccessPointItem.ModuleInfo.PowerConsumptionInt;

            // Worked case: coupler −500, modules 100 and 200, and a new module of 300. The total
            // goes −500, −400, −200, and then +300 on the last pass reaches 100, so the check
            // fails at the last module's slot. With no modules, the loop never runs and the result
            // is true.
            for (int i = 0; i < Modules.Count; i++)
            {
                var mi = Modules[i].ModuleItem.ModuleInfo;
                if (mi != null)
                {
                    // A module with negative consumption restarts the total from zero before its
                    // own value is added, so earlier modules stop counting. Modules without
                    // `ModuleInfo` are skipped.
                    if (mi.PowerConsumptionInt < 0)
                        pw = 0;
                    pw += mi.PowerConsumptionInt;
                    // The new module's consumption is added only on the pass for the last existing
                    // module, and only if that module has `ModuleInfo`.
                    if (Modules.Count > 0 && i == Modules.Count - 1)
                        pw += moduleItem.ModuleInfo.PowerConsumptionInt;
                    if (pw > 0)
                    {
                        Logger.Warning(DisplayName, string.Format(AIOStringInfo.NeedPowerModule, Modules[i].SlotNum.ToString()));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Slot 0 always passes the range check. When a check fails, an upload/download only shows
        /// a message and returns false. Any other caller is asked Yes/No, and Yes lets the
        /// placement go ahead anyway.
        /// </summary>
        public bool CheckAllowModuleInSlot(int Slot, ModuleModel moduleModel, bool IsUploadOrDownload)
        {
            //检查槽占用
            var moduleItem = moduleModel.ModuleItem;
            var useableModuleItemRefs = (from t in deviceAccessPointItem.UseableModules where t.ModuleItemId == moduleItem.ModuleIdentiy select t);
            if (useableModuleItemRefs.Any())
            {
                if (!CheckSlotNum(Slot, useableModuleItemRefs.FirstOrDefault().AllowedInSlots) && Slot != 0)
                {
                    LoggerFactory.GetLogger().Error(DisplayName,PubFile._iSo15745Profile.GetTextByTextID( moduleItem.ModuleInfo.Name.TextId) + "\t" + string.Format(AIOStringInfo.Slot_overrun, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + Slot.ToString() + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566), btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + StringHelper.SlotValidView(useableModuleItemRefs.FirstOrDefault().AllowedInSlots) + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566)));
                    if (IsUploadOrDownload)
                    {
                        MessageBox.Show(PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId) + "\t" + string.Format(AIOStringInfo.Slot_overrun, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + Slot.ToString() + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566), btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + StringHelper.SlotValidView(useableModuleItemRefs.FirstOrDefault().AllowedInSlots) + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566)), LanguageSetting.AIOStringInfo.Tips);
                        return false;
                    }
                    if (MessageBox.Show(PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId) + "\t" + string.Format(AIOStringInfo.Slot_overrun, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + Slot.ToString() + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566), btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566) + StringHelper.SlotValidView(useableModuleItemRefs.FirstOrDefault().AllowedInSlots) + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20572) + AIOStringInfo.WhetherToContinue), AIOStringInfo.Tips, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        return true;
                    return false;
                }
                return true;
            }
            else
            {
                LoggerFactory.GetLogger().Error(DisplayName, AIOStringInfo.CouplerNotSupport + "\t" + PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId));
                if (IsUploadOrDownload)
                {
                    MessageBox.Show(AIOStringInfo.CouplerNotSupport + "\t" + PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId), AIOStringInfo.Tips);
                    return false;
                }
                if (MessageBox.Show(AIOStringInfo.CouplerNotSupport + "\t" + PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId) + "ID:" + AIOStringInfo.WhetherToContinue, AIOStringInfo.Tips, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Returns true when `slotNum` is one of the listed single numbers or falls inside one of
        /// the parsed ranges. For example, "2~4 6x8" accepts 7 but rejects 5. A null or space-only
        /// string rejects every slot.
        /// </summary>
        public bool CheckSlotNum(int slotNum, string allowedInSlots)
        {
            List<AllowValueInt> AllValue = new List<AllowValueInt>();

            int[] arrayA = new int[0];
            var toSplit = allowedInSlots;
            if (!string.IsNullOrEmpty(toSplit?.Trim(' ')))
            {
                var rangeTokens = toSplit.Split(' ').Where(p => !string.IsNullOrWhiteSpace(p)).Select(p =>
                 {
                     // Each token is lowercased and split on x, - or ~, so "3-5", "3~5" and "3X5"
                     // all yield the ends 3 and 5.
                     var data = p.ToLower().Split(new char[3] { 'x', '-', '~' }, StringSplitOptions.RemoveEmptyEntries);
                     return data;
                 }).ToArray();
                foreach (var item in rangeTokens)
                {
                    if (item.Length == 2)
                    {
                        // These conversions sit outside the try block, so a non-numeric end such
                        // as "a-5" throws out of this method.
                        var s = Convert.ToInt32(item[0]);
                        var l = Convert.ToInt32(item[1]);
                        // A reversed range such as "5-3" is logged and ignored.
                        if (s > l)
                        {
                            LoggerFactory.GetLogger().Error(DisplayName, string.Format(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(8898), s, l));
                            continue;
                        }
                        var temp = AllValue.LastOrDefault();
                        if (temp != null)
                        {
                            // Ranges must come in ascending order: one that starts below the
                            // previous accepted range's end is logged and dropped. "1-3 3-5" is
                            // kept because touching ends pass.
                            if (temp.LValue > s)
                            {
                                LoggerFactory.GetLogger().Error(DisplayName, string.Format(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(8982), temp.LValue, s));
                                continue;
                            }
                            else
                            {
                                AllValue.Add(new AllowValueInt() { LValue = l, SValue = s });
                            }
                        }
                        else
                        {
                            AllValue.Add(new AllowValueInt() { LValue = l, SValue = s });
                        }

                    }
                    else
                    {
                        // Any token that does not split into exactly two parts is logged with the
                        // whole string. This includes a plain number, which the second pass below
                        // still accepts.
                        LoggerFactory.GetLogger().Error(DisplayName, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9058) + toSplit);
                    }
                }


                try
                {
                    // A second pass reads every token that is a single number; range tokens are
                    // skipped here and counted through the ranges. For "1 3-5", slot 1 and slots
                    // 3, 4 and 5 are accepted.
                    arrayA = toSplit.Split(' ').Where(p => !string.IsNullOrWhiteSpace(p) && int.TryParse(p, out _)).Select(p => Convert.ToInt32(p)).ToArray();//得到数字列表
                }
                catch
                {
                    LoggerFactory.GetLogger().Error(DisplayName, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9120) + toSplit);
                }
            }


            if (arrayA != null && arrayA.Contains(slotNum))
            {
                return true;
            }
            if (AllValue != null && AllValue.Any(s => s.SValue <= slotNum && slotNum <= s.LValue))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only checks that the coupler lists this module. An upload/download just reports the
        /// failure, while other callers may override it by answering Yes.
        /// </summary>
        public bool CheckSupportModule(ModuleModel moduleModel, bool IsUploadOrDownload)
        {
            //检查耦合器是否支持子模块
            var moduleItem = moduleModel.ModuleItem;
            var SupportedAllModule = (from t in deviceAccessPointItem.UseableModules where t.ModuleItemId == moduleItem.ModuleIdentiy select t);
            if (!SupportedAllModule.Any())
            {
                LoggerFactory.GetLogger().Error(DisplayName, AIOStringInfo.CouplerNotSupport + "\t" + PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId));
                if (IsUploadOrDownload)
                {
                    MessageBox.Show(AIOStringInfo.CouplerNotSupport + "\t" + PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId), AIOStringInfo.Tips);
                    return false;
                }
                if (MessageBox.Show(AIOStringInfo.CouplerNotSupport + "\t" + PubFile._iSo15745Profile.GetTextByTextID(moduleItem.ModuleInfo.Name.TextId) + "ID:" + AIOStringInfo.WhetherToContinue, AIOStringInfo.Tips, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    return true;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Every module at or after `StarSlot` must be supported and must accept its slot shifted
        /// by `AddSlot`. For example, with `StarSlot` 3 and `AddSlot` 1, a module in slot 4 must
        /// allow slot 5. Slot 0 gets no exemption here, and the first failure stops the check.
        /// </summary>
        public bool CheckSlotNumToEnd(int StarSlot, int AddSlot)
        {
            var totalUsed = Modules.Where(t => t.SlotNum >= StarSlot);
            if (totalUsed != null)
            {
                foreach (var m in totalUsed)
                {
                    // Passing true means an unsupported module only shows a message, with no
                    // option to continue.
                    if (CheckSupportModule(m, true))
                    {
                        //检查将要移动到的槽是否符合槽规则
                        var currenSlot = m.SlotNum;
                        var moduleItem = m.ModuleItem;
                        // This lookup is not null here, because `CheckSupportModule` has just
                        // confirmed a matching entry.
                        var SupportModules = deviceAccessPointItem.UseableModules.Where(t => t.ModuleItemId == moduleItem.ModuleIdentiy).FirstOrDefault();
                        if (!CheckSlotNum(currenSlot + AddSlot, SupportModules.AllowedInSlots))
                        {
                            MessageBox.Show(String.Format(AIOStringInfo.Slot_CantMoveTo, currenSlot, m.DisplayName, currenSlot + AddSlot, StringHelper.SlotValidView(SupportModules.AllowedInSlots)));
                            return false;
                        }
                    }
                    else
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The physical slot values are indexes into `Modules`, while `Slot1` and `Slot2` are the
        /// slot numbers tested against each module's allowed slots. Each module must accept the
        /// other's slot, and slot 0 is exempt.
        /// </summary>
        public bool CheckSlotNumDoExchange(int Slot1, int Slot2, int physicalSlot1, int physicalSlot2)
        {
            var moduleModel1 = Modules[physicalSlot1];
            var moduleModel2 = Modules[physicalSlot2];
            // `&` runs both support checks, so each unsupported module shows its own message.
            if (CheckSupportModule(moduleModel1, true) & CheckSupportModule(moduleModel2, true))//检查支持
            {
                //检查是否支持需要移动的槽
                var moduleItem1 = moduleModel1.ModuleItem;
                var moduleItem2 = moduleModel2.ModuleItem;
                var SupportedMoudle1 = deviceAccessPointItem.UseableModules.Where(t => t.ModuleItemId == moduleItem1.ModuleIdentiy).FirstOrDefault();

                var SupportedMoudle2 = deviceAccessPointItem.UseableModules.Where(t => t.ModuleItemId == moduleItem2.ModuleIdentiy).FirstOrDefault();

                if (!CheckSlotNum(Slot2, SupportedMoudle1.AllowedInSlots) && Slot2 != 0)
                {
                    MessageBox.Show(string.Format(AIOStringInfo.Slot_CantMoveTo, Slot1, moduleModel1.DisplayName, Slot2, StringHelper.SlotValidView(SupportedMoudle1.AllowedInSlots)));
                    return false;
                }


                if (!CheckSlotNum(Slot1, SupportedMoudle2.AllowedInSlots) && Slot1 != 0)
                {
                    MessageBox.Show(string.Format(AIOStringInfo.Slot_CantMoveTo, Slot2, moduleModel2.DisplayName, Slot1, StringHelper.SlotValidView(SupportedMoudle2.AllowedInSlots)));
                    return false;
                }

            }
            else
                return false;
            return true;
        }

        #endregion

        /// <summary>
        /// Each entry without a Guid creates a new module at index i, and each entry with a known
        /// Guid moves that module to i. Extra modules are then trimmed from the end. For example,
        /// five modules rebuilt from three known entries lose the last two.
        /// </summary>
        public void UpdateModules(List<ModuleInfoTemp> subModuletemps)
        {
            // Detaching the handler keeps each insert, move and remove from triggering
            // `Submodules_CollectionChanged`. The addresses are recomputed once afterwards.
            Modules.CollectionChanged -= Submodules_CollectionChanged;
            for (var i = 0; i < subModuletemps.Count; i++)
            {
                var guidInfo = subModuletemps[i];
                if (string.IsNullOrEmpty(guidInfo.Guid))
                {
                    var n = InsertModule(i, guidInfo.ModuleID);
                    if (!string.IsNullOrEmpty(guidInfo.DisplayName))
                        n._displayName = guidInfo.DisplayName;
                }
                else
                {
                    var Module = FindModule(guidInfo.Guid);
                    if (Module != null)
                    {
                        if(!string.IsNullOrEmpty(guidInfo.DisplayName))
                            Module._displayName = guidInfo.DisplayName;
                        Modules.Move(Modules.IndexOf(Module), i);
                    }
                }
            }
            // When the saved list is longer than `Modules`, this is zero or negative and nothing
            // is removed.
            var c = Modules.Count - subModuletemps.Count;
            for (int i = 0; i < c; i++)
            {
                Modules.RemoveAt(Modules.Count - 1);
            }
            Modules.CollectionChanged += Submodules_CollectionChanged;
            UpdateItemAddress();
            this.RaisePropertyChanged(() => Modules);
            this.RaisePropertyChanged(() => SubmoduleCount);
        }
        public ModuleModel InsertModule(int index, uint moduleId)
        {
            // Inserts at the given index, shifting later modules back by one position, and relies
            // on the caller to supply an ID the profile knows.
            var m = PubFile._iSo15745Profile.FindModuleItem(moduleId);
            var module = new ModuleModel(this, m);
            Modules.Insert(index, module);
            return module;
        }
        ///通过从站guid查找指定的从站
        public ModuleModel FindModule(string guid)
        {
            // Returns the first module with an equal Guid, or null if none matches.
            var p = Modules.Where(t => t.Guid == guid);
            if (p.Any())
            {
                return p.FirstOrDefault();
            }
            else
                return null;
        }
        //通过guid删除从站
        public void RemoveModule(string guid)
        {
            // An unknown Guid leaves `Modules` unchanged.
            var Module = FindModule(guid);
            if (Module != null)
                Modules.Remove(Module);
        }
        [Browsable(false)]
        [PropertyOrder(5)]
        [DisplayName("MinDeviceInterval")]
        public byte MinDeviceInterval => _deviceAccessPointItem.MinDeviceInterval;
        #region Net

        #region connect

        /// <summary>
        /// 串口设备是否已经打开
        /// </summary>
        [DisplayName("IsOpened")]
        [PropertyOrder(10)]
        [Browsable(false)]
        public bool IsOpened => _aioDevice.IsOpened;

        /// <summary>
        /// Only an already open serial port is skipped. On Ethernet the device's `OpenPort` is
        /// called every time. The port name and IP are both passed, along with a flag saying which
        /// interface to use.
        /// </summary>
        public void OpenPort()
        {
            if (SelectInterface == AIOStringInfo.SerialPort & IsOpened)
                return;
            AIoDevice.OpenPort(PortName, IPAddress, SelectInterface == AIOStringInfo.SerialPort);
        }

        #endregion

        #endregion
    }
}
