/*
 * Checks that the hardware reported by the open device matches the configured station before use.
 * Each check reads per-slot function records from _aioDevice, where record 0 is the communication
 * board itself and the later records are slot modules, then compares counts and IDs against this
 * board and its Modules. ConsistencyChecking compares the board ID and each module found by slot,
 * and ConsistencyChecking1 compares only the board ID. ConsistencyChecking2 also walks submodules
 * and stores the matched hardware records and basic info on the board, its modules and its
 * submodules. Each logs the first mismatch and returns false, and rethrows exceptions with a
 * localized prefix.
 */
namespace RenveLix.Model
{
    #region using
    #region using BoxPconn
    using BoxPconn;
    using BoxPconn.Model;
    #endregion using BoxPconn

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Command;

    using GSDPro;


    using LanguageSetting;


    using Newtonsoft.Json;

    using Microsoft.Win32;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime;
    using System.Windows;
    using System.Xaml;
    using System.Windows.Controls;

    using Xceed.Wpf.Toolkit;
    #endregion
    public partial class CommBoardModel : AioBoxbase
    {
        /// <summary>
        /// 核查初始化数据
        /// </summary>
        /// <returns></returns>
        private bool ConsistencyChecking()
        {
            // All device reads sit inside the try, so any failure comes out as a new Exception
            // whose message is the ConsistencyChecking text, then "->", then the inner message.
            try
            {
                // No device reads are attempted on a closed device; the error is logged and false
                // is returned rather than thrown.
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }

                List<BladeIOFunctionDataStruct> FuncInfos = new List<BladeIOFunctionDataStruct>();

                BladeIOFunctionDataStruct bladeIOFunctionData;
                // moduleCount starts at 1 so the loop runs at least once; record 0 then supplies
                // the real count and the bound is updated in place. For example, ModuleCount 3
                // reads indices 0, 1 and 2, while ModuleCount 0 or 1 leaves only the one record
                // already read.
                uint moduleCount = 1;
                for (uint i = 0; i < moduleCount; i++)
                {
                    bladeIOFunctionData = new BladeIOFunctionDataStruct();
                    // The struct made on the line above is replaced at once; index i selects the
                    // module and the second argument 0 selects its top-level record rather than a
                    // submodule.
                    bladeIOFunctionData = _aioDevice.GetModuleFunctionInfo(i, 0);
                    if (i == 0)
                        moduleCount = bladeIOFunctionData.ModuleCount;

                    FuncInfos.Add(bladeIOFunctionData);
                }

                // Record 0 is the board, so the modules behind it number one less: with 3 records,
                // confirmCount is 2 and Modules must hold exactly 2 entries.
                int confirmCount = FuncInfos.Count - 1;
                if (confirmCount != Modules.Count)
                {
                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.ModuleCountNotMatch, confirmCount.ToString(), this.Modules.Count.ToString()));
                    return false;
                }

                //比较模块码
                if (FuncInfos[0].ModuleID != ModuleID)
                {
                    // The board's own ID is reported under the fixed label "#30 Device", with both
                    // IDs shown as four-digit hex.
                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, "#30 Device", FuncInfos[0].ModuleID.ToString("X4"), ModuleID.ToString("X4")));
                    return false;
                }

                // Index 0 is skipped because it is the board. Modules are matched by SlotNum
                // rather than by list position, so Modules may be in any order, but every reported
                // slot needs a configured module.
                for (int i = 1; i <= confirmCount; i++)
                {
                    //配置文件模块
                    ModuleModel moduleModel = Modules.Cast<ModuleModel>().Where(a => (a.SlotNum == FuncInfos[i].SlotNum)).FirstOrDefault();

                    // When several configured modules share a slot, only the first one found is
                    // compared.
                    if (moduleModel != null)
                    {
                        //比较模块码
                        if (FuncInfos[i].ModuleID != moduleModel.ModuleID)
                        {
                            // The slot label uses the loop index i, whereas the no-module message
                            // below uses the record's own SlotNum.
                            Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, i.ToString() + "号slot", FuncInfos[i].ModuleID.ToString("X4"), moduleModel.ModuleID.ToString("X4")));
                            return false;
                        }
                    }
                    else
                    {
                        Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.SlotNoModule, FuncInfos[i].SlotNum.ToString() + "号slot"));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(LanguageSetting.AIOStringInfo.ConsistencyChecking + "->" + ex.Message);
            }
            // Reached only when the module count, the board ID and every slot's module ID all
            // matched.
            return true;
        }

        /// <summary>
        /// 通讯板连接模块1
        /// </summary>
        /// <returns>true：成功    false：失败</returns>
        private bool ConsistencyChecking1()
        {
            // Follows the same closed-device and rethrow handling as ConsistencyChecking.
            try
            {
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }

                List<BladeIOFunctionDataStruct> FuncInfos = new List<BladeIOFunctionDataStruct>();

                BladeIOFunctionDataStruct bladeIOFunctionData;
                // All ModuleCount records are read, yet only record 0 is compared below; module
                // count and slot IDs are not checked here.
                uint moduleCount = 1;
                for (uint i = 0; i < moduleCount; i++)
                {
                    bladeIOFunctionData = new BladeIOFunctionDataStruct();
                    bladeIOFunctionData = _aioDevice.GetModuleFunctionInfo(i, 0);
                    if (i == 0)
                        moduleCount = bladeIOFunctionData.ModuleCount;

                    FuncInfos.Add(bladeIOFunctionData);
                }

                //比较模块码
                if (FuncInfos[0].ModuleID != ModuleID)
                {
                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, "#30 Device", FuncInfos[0].ModuleID.ToString("X4"), ModuleID.ToString("X4")));
                    return false;
                }

                // Here true means only that the board ID matched.
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(LanguageSetting.AIOStringInfo.ConsistencyChecking + "->" + ex.Message);
            }
        }

        /// <summary>
        /// 通讯板连接模块2
        /// </summary>
        /// <returns>true：成功    false：失败</returns>
        private bool ConsistencyChecking2()
        {
            try
            {
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }

                // Holds one inner list per module index, where inner[0] is the module's own record
                // and inner[1..] are its submodule records; outer index 0 is the board.
                List<List<BladeIOFunctionDataStruct>> allBladeIOFunctionDataStructs = new List<List<BladeIOFunctionDataStruct>>();

                List<BladeIOFunctionDataStruct> bladeIOFunctionDataStructs = new List<BladeIOFunctionDataStruct>();

                BladeIOFunctionDataStruct bladeIOFunctionData = new BladeIOFunctionDataStruct();

                // Both loop bounds start at 1 and are replaced from records as they are read:
                // ModuleCount from (0,0) only, and SubmoduleCount from each (i,0). For example,
                // ModuleCount 3 with module 1 reporting SubmoduleCount 4 gives 3 inner lists, the
                // second of length 4.
                uint moduleCount = 1;
                for (uint i = 0; i < moduleCount; i++)
                {
                    bladeIOFunctionDataStructs = new List<BladeIOFunctionDataStruct>();
                    uint submoduleCount = 1;
                    for (uint j = 0; j < submoduleCount; j++)
                    {
                        bladeIOFunctionData = new BladeIOFunctionDataStruct();
                        bladeIOFunctionData = _aioDevice.GetModuleFunctionInfo(i, j);
                        // & on two bools evaluates both sides, giving the same result as && here.
                        if (i == 0 & j == 0)
                            moduleCount = bladeIOFunctionData.ModuleCount;

                        if (j == 0)
                            submoduleCount = bladeIOFunctionData.SubmoduleCount;

                        bladeIOFunctionDataStructs.Add(bladeIOFunctionData);
                    }
                    allBladeIOFunctionDataStructs.Add(bladeIOFunctionDataStructs);
                }

                // SumModule excludes the board record and is compared with the confirmCount field,
                // while the log message shows how many modules have ModuleInfo.ConfigConfirm set.
                int SumModule = allBladeIOFunctionDataStructs.Count - 1;
                int ConfirmCount = this.confirmCount;
                // Only modules with ConfigConfirm take part in the remaining checks, in their
                // order within Modules.
                ObservableCollection<ModuleModel> modules = new ObservableCollection<ModuleModel>(this.Modules.Where(l => l.ModuleInfo.ConfigConfirm));
                if (SumModule != ConfirmCount)
                {
                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.ModuleCountNotMatch, SumModule.ToString(), modules.Count.ToString()));
                    return false;
                }

                uint SubmoduleNum = 0;
                // Submodule counts are compared by position, hardware module i against modules[i -
                // 1], before any slot matching. An inner list of length 4 gives SubmoduleNum 3, so
                // that module must list 3 SubModules.
                for (int i = 1; i <= SumModule; i++)
                {
                    SubmoduleNum = (uint)allBladeIOFunctionDataStructs[i].Count - 1;

                    if (SubmoduleNum != modules[i - 1].SubModules.Count())
                    {
                        Logger.Error(modules[i - 1].DisplayName, string.Format(LanguageSetting.AIOStringInfo.SubModuleCountNotMatch, SubmoduleNum.ToString(), modules[i - 1].SubModules.Count.ToString()));
                        return false;
                    }
                }

                //比较模块码
                if (allBladeIOFunctionDataStructs[0][0].ModuleID != ModuleID)
                {
                    // The board's record is stored on the board before logging, even though the ID
                    // did not match.
                    BladeIOFunctionData = allBladeIOFunctionDataStructs[0][0];
                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, "#30 Device", allBladeIOFunctionDataStructs[0][0].ModuleID.ToString("X4"), ModuleID.ToString("X4")));
                    return false;
                }

                for (int i = 1; i <= SumModule; i++)
                {
                    // From here modules are found by the hardware record's SlotNum, so the module
                    // matched here can differ from the modules[i - 1] used in the count check
                    // above.
                    ModuleModel moduleModel = (from mcfkey in modules where mcfkey.SlotNum == allBladeIOFunctionDataStructs[i][0].SlotNum select mcfkey).FirstOrDefault();
                    if (moduleModel != null)
                    {
                        //比较模块码
                        if (allBladeIOFunctionDataStructs[i][0].ModuleID != moduleModel.ModuleID)
                        {
                            // On a mismatch, the hardware data goes to the module found by slot.
                            moduleModel.BladeIOFunctionData = allBladeIOFunctionDataStructs[i][0];
                            Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, i.ToString() + "号slot", allBladeIOFunctionDataStructs[i][0].ModuleID.ToString("X4"), moduleModel.ModuleID.ToString("X4")));
                            return false;
                        }

                        // On a match, the module's record is stored before its submodules are
                        // checked.
                        moduleModel.BladeIOFunctionData = allBladeIOFunctionDataStructs[i][0];

                        SubmoduleNum = (uint)allBladeIOFunctionDataStructs[i].Count - 1;
                        // j starts at 1 to skip the module's own record; each submodule is found
                        // by the record's SubSlotNum against the submodule's SlotNum.
                        for (int j = 1; j <= SubmoduleNum; j++)
                        {
                            var sub = Enumerable.FirstOrDefault(Enumerable.Where(Enumerable.Cast<SubmoduleModel>(moduleModel.SubModules), a => a.SlotNum == allBladeIOFunctionDataStructs[i][j].SubSlotNum));
                            if (sub != null)
                            {
                                //比较子模块码
                                if (allBladeIOFunctionDataStructs[i][j].SubModuleID != sub.SubModuleID)
                                {
                                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, i.ToString() + "号" + j.ToString(), allBladeIOFunctionDataStructs[i][j].SubModuleID.ToString("X4"), sub.SubModuleID.ToString("X4")));
                                    return false;
                                }

                                // A submodule receives its hardware record only after its
                                // SubModuleID matched.
                                sub.BladeIOFunctionData = allBladeIOFunctionDataStructs[i][j];
                            }
                            else
                            {
                                // The label joins the record's SlotNum and SubSlotNum, since no
                                // configured submodule sits at that sub-slot.
                                Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.SlotNoModule, allBladeIOFunctionDataStructs[i][j].SlotNum.ToString() + "号" + allBladeIOFunctionDataStructs[i][j].SubSlotNum.ToString()));
                                return false;
                            }
                        }
                    }
                    else
                    {
                        Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.SlotNoModule, allBladeIOFunctionDataStructs[i][0].SlotNum.ToString() + "号slot"));
                        return false;
                    }
                }

                // Basic info is read only after every count and ID check passed; the board is
                // queried at slot 0 with its own ModuleID.
                BladeIOBasicInfoData = _aioDevice.GetModuleBasicInfo(0, ModuleID);
                List<BladeIOFunctionDataStruct> TopBladeIODs = new List<BladeIOFunctionDataStruct>();
                for (int i = 0; i < allBladeIOFunctionDataStructs.Count(); i++)
                {
                    TopBladeIODs.Add(allBladeIOFunctionDataStructs[i][0]);
                }
                // The board's function data becomes the first top-level record reporting SlotNum
                // 0, or the default value when none does.
                BladeIOFunctionData = Enumerable.FirstOrDefault(Enumerable.Where(Enumerable.Cast<BladeIOFunctionDataStruct>(TopBladeIODs), a => a.SlotNum == 0));

                for (int i = 0; i < modules.Count(); i++)
                {
                    // Each confirmed module's basic info is read at its configured SlotNum with
                    // its configured ModuleID.
                    modules[i].BladeIOBasicInfoData = _aioDevice.GetModuleBasicInfo((uint)modules[i].SlotNum, modules[i].ModuleID);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(LanguageSetting.AIOStringInfo.ConsistencyChecking + "->" + ex.Message);
            }
            // Reached only after all checks passed and all records and basic info were stored.
            return true;
        }

        /// <summary>
        /// Holds an inclusive integer range, with SValue as its start and LValue as its end;
        /// nothing here orders or checks the two values.
        /// </summary>
        public class AllowValueInt
        {
            /// <summary>
            /// 闭区间 - 起始
            /// </summary>
            int startValue;

            /// <summary>
            /// 闭区间 - 起始
            /// </summary>
            public int SValue { get => startValue; set => startValue = value; }

            /// <summary>
            /// 闭区间 - 结束
            /// </summary>
            int lastValue;

            /// <summary>
            /// 闭区间 - 结束
            /// </summary>
            public int LValue { get => lastValue; set => lastValue = value; }
        }
    }
}
