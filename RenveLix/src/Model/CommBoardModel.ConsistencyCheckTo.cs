/*
 * Checks that the board configuration held in the model matches what the opened device reports,
 * for a whole module with its submodules, for a set of function records the caller has already
 * read, for a single module, or for a single submodule. Each check first requires
 * _aioDevice.IsOpened. It then compares module IDs taken from record 0 and submodule IDs taken
 * from the later records, pairing submodules by slot number. The first mismatch is logged with
 * DisplayName and ends the check with false. The two board-level checks turn exceptions into a
 * logged false, while the single module and submodule checks rethrow them wrapped in a new
 * Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using BoxPconn;
using BoxPconn.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GSDPro;
using LanguageSetting;

namespace RenveLix.Model
{
    /// <summary>
    /// 擴充模組
    /// </summary>
    public partial class CommBoardModel : AioBoxbase
    {
        #region :: Methods ::
        /// <summary>
        /// Reads the module's function records from the device by slot and checks their count and
        /// IDs against moduleModel. It returns true only when the module ID and every reported
        /// submodule agree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConsistencyCheckToCommBoardModel(ModuleModel moduleModel)
        {
            try
            {
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }
                List<BladeIOFunctionDataStruct> FunctionInfos = new List<BladeIOFunctionDataStruct>();
                BladeIOFunctionDataStruct _Info = new BladeIOFunctionDataStruct();
                FunctionInfos = new List<BladeIOFunctionDataStruct>();
                // FunctionNo starts at 1, so record 0 is always read, and that record's
                // SubmoduleCount then sets how many records are read in total. For example,
                // SubmoduleCount 3 reads records 0, 1 and 2, while SubmoduleCount 0 ends the loop
                // after record 0.
                uint FunctionNo = 1;
                for (uint i = 0; i < FunctionNo; i++)
                {
                    _Info = new BladeIOFunctionDataStruct();
                    _Info = _aioDevice.GetModuleFunctionInfo((uint)moduleModel.SlotNum, i);
                    if (i == 0)
                    {
                        FunctionNo = _Info.SubmoduleCount;
                    }
                    FunctionInfos.Add(_Info);
                }

                // Record 0 describes the module itself, so only the remaining records are counted.
                // With three records read, FunctionInfosCount is 2 and moduleModel must hold
                // exactly 2 submodules.
                int FunctionInfosCount = FunctionInfos.Count - 1;
                if (FunctionInfosCount != moduleModel.SubModules.Count)
                {
                    Logger.Error(DisplayName, string.Format(AIOStringInfo.ModuleCountNotMatch,
                        FunctionInfosCount.ToString(),
                        moduleModel.SubModules.Count.ToString()));
                    return false;
                }
                // A module ID mismatch is reported with the slot label and both IDs as two-digit
                // hex.
                if (FunctionInfos[0].ModuleID != moduleModel.ModuleID)
                {
                    Logger.Error(DisplayName, string.Format(AIOStringInfo.StationModuleIDNotMatch,
                        AIOStringInfo.Slot + moduleModel.SlotNum.ToString(),
                        FunctionInfos[0].ModuleID.ToString("X2"),
                        moduleModel.ModuleID.ToString("X2")));
                    return false;
                }
                // Each record after 0 must find a model submodule whose SlotNum equals the
                // record's SubSlotNum and whose SubModuleID is equal. A missing slot or a
                // different ID stops the check at the first one found.
                for (int i = 1; i <= FunctionInfosCount; i++)
                {
                    SubmoduleModel submoduleModel = moduleModel.SubModules.Cast<SubmoduleModel>()
                        .Where(f => f.SlotNum == FunctionInfos[i].SubSlotNum)
                        .FirstOrDefault();
                    if (submoduleModel != null)
                    {
                        if (FunctionInfos[i].SubModuleID != submoduleModel.SubModuleID)
                        {
                            Logger.Error(DisplayName, string.Format(AIOStringInfo.StationModuleIDNotMatch,
                                moduleModel.ModuleID.ToString() + "-" + i,
                                FunctionInfos[i].SubModuleID.ToString("X2"),
                                submoduleModel.SubModuleID.ToString("X2")));
                            return false;
                        }
                        continue;
                    }
                    Logger.Error(DisplayName, string.Format(AIOStringInfo.SlotNoModule,
                        moduleModel.SlotNum.ToString() + "-" + FunctionInfos[i].SubSlotNum));

                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the device calls or the LINQ casts is logged under the
                // ConsistencyChecking text and reported as false instead of propagating.
                Logger.Error(AIOStringInfo.ConsistencyChecking, ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Works on records already gathered by the caller, where each inner list is one module:
        /// element 0 holds the module's SlotNum and ModuleID, and later elements hold its
        /// submodules. The device is only checked for being open, not queried.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConsistencyCheckToCommBoardModel(List<List<BladeIOFunctionDataStruct>> allBladeIOFunctionDataStructs)
        {
            try
            {
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }
                for (int i = 0; i < allBladeIOFunctionDataStructs.Count; i++)
                {
                    // The module is looked up in Modules by the SlotNum of element 0. An empty
                    // inner list throws on that index and ends in the catch with false.
                    ModuleModel moduleModel = Modules.Cast<ModuleModel>()
                          .Where(f => f.SlotNum == allBladeIOFunctionDataStructs[i][0].SlotNum)
                          .FirstOrDefault();
                    if (moduleModel == null)
                    {
                        Logger.Error(DisplayName, string.Format(AIOStringInfo.SlotNoModule,
                            allBladeIOFunctionDataStructs[i][0].SlotNum.ToString()));
                        return false;
                    }
                    
                    int FunctionInfosCount = allBladeIOFunctionDataStructs[i].Count;
                    if (allBladeIOFunctionDataStructs[i][0].ModuleID != moduleModel.ModuleID)
                    {
                        Logger.Error(DisplayName, string.Format(AIOStringInfo.StationModuleIDNotMatch,
                            moduleModel.ModuleID.ToString("X2"),
                            allBladeIOFunctionDataStructs[i][0].ModuleID.ToString("X2"),
                            moduleModel.ModuleID.ToString("X2")));
                        return false;
                    }
                    // Unlike the first overload, there is no count comparison here. Model
                    // submodules with no matching record pass, and only records whose SubSlotNum
                    // has no model submodule or has a different SubModuleID fail.
                    for (int j = 1; j < allBladeIOFunctionDataStructs[i].Count; j++)
                    {
                        SubmoduleModel submoduleModel = moduleModel.SubModules.Cast<SubmoduleModel>()
                        .Where(f => f.SlotNum == allBladeIOFunctionDataStructs[i][j].SubSlotNum)
                        .FirstOrDefault();
                        if (submoduleModel != null)
                        {
                            if (allBladeIOFunctionDataStructs[i][j].SubModuleID != submoduleModel.SubModuleID)
                            {
                                Logger.Error(DisplayName, string.Format(AIOStringInfo.StationModuleIDNotMatch,
                                    moduleModel.ModuleID.ToString("X2") + j,
                                    allBladeIOFunctionDataStructs[i][j].SubModuleID.ToString("X2"),
                                    submoduleModel.SubModuleID.ToString("X2")));
                                return false;
                            }
                            continue;
                        }
                        Logger.Error(DisplayName, string.Format(AIOStringInfo.SlotNoModule,
                            moduleModel.SlotNum.ToString() + "-" + allBladeIOFunctionDataStructs[i][j].SubSlotNum));

                        return false;
                    }
                }
               
                return true;
            }
            catch (Exception ex)
            {
                // As in the first overload, exceptions become a logged false.
                Logger.Error(AIOStringInfo.ConsistencyChecking, ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Reads only function record 0 for the module's slot and compares its ModuleID; submodules
        /// are not examined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConsistencyCheckToModuleModel(ModuleModel moduleModel)
        {
            try
            {
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }
                BladeIOFunctionDataStruct _Info = new BladeIOFunctionDataStruct();
                _Info = _aioDevice.GetModuleFunctionInfo((uint)moduleModel.SlotNum, 0);
                if (_Info.ModuleID != moduleModel.ModuleID)
                {
                    Logger.Error(DisplayName, string.Format(AIOStringInfo.StationModuleIDNotMatch,
                        AIOStringInfo.Slot + moduleModel.SlotNum.ToString(),
                        _Info.ModuleID.ToString("X2"),
                        moduleModel.ModuleID.ToString("X2")));
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the board-level checks, an exception is not turned into false but
                // rethrown as a new Exception carrying the ConsistencyChecking text and the
                // original message.
                throw new Exception(AIOStringInfo.ConsistencyChecking + ":  " + ex.Message);
            }
        }
        /// <summary>
        /// Checks one submodule by reading the record whose function index equals the submodule's
        /// own SlotNum, within the slot of its parent ModuleModel, and then comparing SubModuleID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConsistencyCheckToSubModuleModel(SubmoduleModel submoduleModel)
        {
            try
            {
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }
                BladeIOFunctionDataStruct _Info = new BladeIOFunctionDataStruct();
                _Info = new BladeIOFunctionDataStruct();

                _Info = _aioDevice.GetModuleFunctionInfo((uint)submoduleModel.ModuleModel.SlotNum, (uint)submoduleModel.SlotNum);
                if (_Info.SubModuleID != submoduleModel.SubModuleID)
                {
                    Logger.Error(DisplayName, string.Format(AIOStringInfo.StationModuleIDNotMatch,
                        submoduleModel.ModuleModel.SlotNum.ToString() + "-" + submoduleModel.SlotNum.ToString(),
                        _Info.SubModuleID.ToString("X2"),
                        submoduleModel.SubModuleID.ToString("X2")));
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures reach the caller in the same wrapped form as in
                // ConsistencyCheckToModuleModel.
                throw new Exception(AIOStringInfo.ConsistencyChecking + ":  " + ex.Message);
            }
        }

        #endregion
    }
}
