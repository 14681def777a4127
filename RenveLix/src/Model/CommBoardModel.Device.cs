/*
 * Moves data between a communication board, its modules and their submodules and the board's
 * AIoDevice, and checks that the layout the device reports matches the configured one. The public
 * ...Async methods only queue the synchronous Do... workers with Task.Factory.StartNew. Those
 * workers open the port when it is closed, run their steps, and dispose the device afterwards or
 * on an exception. A full download first checks the layout, then writes function data between
 * start and finish calls, then configuration data, and restarts the device only when the
 * configuration finish call returns true. Uploads walk the same board, module and submodule tree
 * but log and skip failures item by item, and the match check stores each device function entry on
 * the model it matches.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using System.Threading.Tasks;
using BoxPconn;

namespace RenveLix.Model
{
    public partial class CommBoardModel : AioBoxbase
    {
        /// <summary>
        /// Closing is skipped when the board reports it is not opened, so calling this twice or
        /// before opening does nothing.
        /// </summary>
        public void ClosePort()
        {
            if (!IsOpened)
            {
                return;
            }
            AIoDevice.ClosePort();
        }

        /// <summary>
        /// Releases the device handle. The Do... workers call it after a session they opened
        /// themselves and on any exception, and DownloadProcessParams calls it after a session it
        /// opened.
        /// </summary>
        public void Dispose()
        {
            
            AIoDevice.Dispose();
        }


        /// <summary>
        /// Read-only grid entry taken straight from the access point item; with no setter, the grid
        /// can show it but not edit it.
        /// </summary>
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(4)]
        [DisplayName("DeviceVersion")]
        public string DeviceVersion
        {
            get
            {
                return _deviceAccessPointItem.Device_Version;
            }
        }

        /// <summary>
        /// Runs the upload on a pool thread, and the task faults if the worker rethrows, for
        /// example when the port cannot be opened. Unlike UploadAllParamsAsync, this path skips the
        /// layout match check before reading.
        /// </summary>
        public Task UploadAllParamsForProjectAsync()
        {

            return Task.Factory.StartNew(() => DoUploadAllParamsForProjectAsync());
        }
        public Task UploadAllParamsAsync()
        {

            return Task.Factory.StartNew(() => DoUploadAllParamsAsync());
        }

        /// <summary>
        /// Walks modules in list order, keeping a running total that starts at the access point's
        /// power consumption and returning at the first module that makes it positive. Modules
        /// without ModuleInfo are skipped. Returns that module's 1-based position in Modules, or 0
        /// if the total never turns positive. Example: start -100, then modules of 40 and 70 give
        /// -60 and then +10, so it returns 2. With an empty module list it returns 0 even when the
        /// start value is positive.
        /// </summary>
        public int CheckPower()
        {
            int EnergyTemp = Convert.ToInt32(deviceAccessPointItem.ModuleInfo.PowerConsumption.Value);

            for (int i = 0; i < Modules.Count; i++)
            {
                var module = Modules[i];
                var moduleInfo = module.ModuleItem.ModuleInfo;
                if (moduleInfo == null)
                {
                    continue;

                }
                // Resetting before the add means a negative entry replaces the total rather than
                // subtracting from it: a total of 30 and a module of -50 give -50, not -20.
                if (moduleInfo.PowerConsumptionInt < 0)
                {
                    EnergyTemp = 0;
                }
                EnergyTemp = EnergyTemp + moduleInfo.PowerConsumptionInt;
                if (EnergyTemp > 0)
                {
                    // The warning names the module's slot number, while the return value is its
                    // position in Modules; the two differ when slots are not numbered 1, 2, 3 in
                    // list order.
                    Logger.Warning(DisplayName, String.Format(LanguageSetting.AIOStringInfo.NeedPowerModule, Modules[i].SlotNum.ToString()));
                    return i + 1;
                }
                continue;
            }


            return 0; ;
        }

        /// <summary>
        /// Returns false at the first module that fails the slot check, before any power check or
        /// dialog is shown.
        /// </summary>
        public bool CheckSlotAllowdAndPower()
        {
            for (int i = 0; i < Modules.Count; i++)
            {
                if (!CheckAllowModuleInSlot(Modules[i].SlotNum, Modules[i], true))
                {
                    return false;
                }
            }

            // The number shown in the OK/Cancel box is the 1-based module position from
            // CheckPower, and only OK lets this return true.
            var NeedPower = CheckPower();

            if (NeedPower > 0)
            {
                if (System.Windows.MessageBox.Show(string.Format(LanguageSetting.AIOStringInfo.NeedPowerModuleContinue, NeedPower.ToString()), LanguageSetting.AIOStringInfo.Tips, System.Windows.MessageBoxButton.OKCancel) != System.Windows.MessageBoxResult.OK)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Queues DoDownloadAllParamsAsync on a pool thread; a layout mismatch or any device error
        /// faults the returned task after the device has been disposed.
        /// </summary>
        public Task DownloadAllParamsAsync()
        {
            return Task.Factory.StartNew(() => DoDownloadAllParamsAsync());
        }

        /// <summary>
        /// Hidden from the property grid; the logger is fetched from LoggerFactory on every access
        /// and is not cached in this class.
        /// </summary>
        [Browsable(false)]
        public ILog Logger
        {
            get {
                return LoggerFactory.GetLogger();
            }
        }

        /// <summary>
        /// Each IsDeviceMatch overload runs its synchronous Do... check on a pool thread and awaits
        /// it. The workers below block on these with GetAwaiter().GetResult(), so the calling
        /// worker waits for the check before reading or writing anything.
        /// </summary>
        public async Task<bool> IsDeviceMatchAsync()
        {

            return await Task.Factory.StartNew(() => DoIsDeviceMatch());
        }

        public async Task<bool> IsDeviceMatchAsync(ModuleModel moduleModel)
        {

            return await Task.Factory.StartNew(() => DoIsDeviceMatch(moduleModel));
        }


        public async Task<bool> IsDeviceMatchPhysicsSAsync(ModuleModel moduleModel)
        {

            return await Task.Factory.StartNew(() => DoIsDeviceMatchPhysicsS(moduleModel));
        }


        /// <summary>
        /// Used by the download path as the first layout check; when it returns false,
        /// IsCouplerMatchAsync is tried instead.
        /// </summary>
        public async Task<bool> IsDeviceMatchPhysicsSAsync()
        {

            return await Task.Factory.StartNew(() => DoIsDeviceMatchPhysicsS());

        }

        /// <summary>
        /// Fallback check in the download path; the download stops only when both this check and
        /// the physical check fail.
        /// </summary>
        public async Task<bool> IsCouplerMatchAsync()
        {

            return await Task.Factory.StartNew(() => DoIsCouplerMatch());
        }

        public async Task<bool> IsDeviceMatchAsync(SubmoduleModel submoduleModel)
        {

            return await Task.Factory.StartNew(() => DoIsDeviceMatch(submoduleModel));
        }

        public async Task<bool> IsDeviceMatchForOnlineAsync()
        {

            return await Task.Factory.StartNew(() => DoIsDeviceMatchForOnline());
        }

        /// <summary>
        /// Writes this board's ConfigDatas to the device using SlotNum and submodule position 0. It
        /// throws a localized message when the device is not open, before calling the library. The
        /// catch only rethrows, leaving the exception and its stack unchanged.
        /// </summary>
        public override void DownloadParams()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                AIoDevice.SetConfigsDatas(SlotNum, 0, ModuleID, SubModuleID, VirtualSubmoduleItem.ConfigDatas);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Requests exactly as many elements as ConfigDatas currently holds, so ConfigDatas must
        /// already exist at the expected size; the returned array replaces it.
        /// </summary>
        public override void UploadParams()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                VirtualSubmoduleItem.ConfigDatas = AIoDevice.GetConfigsDatas(0, ModuleID, 0, SubModuleID, (uint)VirtualSubmoduleItem.ConfigDatas.Length);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the port only when it is closed and in that case disposes the device after
        /// writing, so a session the caller already opened stays open.
        /// </summary>
        public override void DownloadProcessParams()
        {
            try
            {
                if (!IsOpened)
                {
                    OpenPort();
                    DoDownloadProcess();
                    Dispose();
                }
                else
                {
                    DoDownloadProcess();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing when VirtualSubmoduleItem, IoData or OutputDatas is null. Otherwise it
        /// sends OutputDatasTemp together with the four output block counts.
        /// </summary>
        public void DoDownloadProcess()
        {
            if (VirtualSubmoduleItem?.IoData?.OutputDatas != null)
            {
                AIoDevice.WriteProcessDatas(0, 0, ModuleID, SubModuleID,
                                          VirtualSubmoduleItem.IoData.OB8Count, VirtualSubmoduleItem.IoData.OB16Count, VirtualSubmoduleItem.IoData.OB32Count, VirtualSubmoduleItem.IoData.OB64Count, VirtualSubmoduleItem.IoData.OutputDatasTemp
                                          );
            }

        }
        /// <summary>
        /// A submodule item without IoData returns silently after the open check. Only directions
        /// the device returns as non-null overwrite the local arrays, so a missing direction keeps
        /// its previous values.
        /// </summary>
        public override void UploadProcessParams()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                if (VirtualSubmoduleItem.IoData == null)
                {
                    return;
                }
                var processData = AIoDevice.ReadProcessDatas(SlotNum, 0, ModuleID, SubModuleID,
                                                           VirtualSubmoduleItem.IoData.IB8Count, VirtualSubmoduleItem.IoData.IB16Count, VirtualSubmoduleItem.IoData.IB32Count, VirtualSubmoduleItem.IoData.IB64Count
                                                           , VirtualSubmoduleItem.IoData.OB8Count, VirtualSubmoduleItem.IoData.OB16Count, VirtualSubmoduleItem.IoData.OB32Count, VirtualSubmoduleItem.IoData.OB64Count
                                                           );
                if (processData.InputDatas != null)
                {
                    VirtualSubmoduleItem.IoData.InputDatas = processData.InputDatas;
                }
                if (processData.OutputDatas != null)
                {
                    VirtualSubmoduleItem.IoData.OutputDatas = processData.OutputDatas;
                }
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The first argument is confirmCount + 1. DoIsDeviceMatch compares confirmCount with the
        /// device's module count excluding the board's own row, so this value counts the board plus
        /// its modules. Without IoData all eight block counts are sent as 0, but ConfigDatas is
        /// still read for its length.
        /// </summary>
        public override void DownloadFunction()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                if (VirtualSubmoduleItem.IoData != null)
                {
                    AIoDevice.WriteFunctionDatas((uint)(confirmCount + 1), SlotNum, ModuleID, DisplayNameByte32, 1, 0, SubModuleID, DisplayNameByte32,
                                               VirtualSubmoduleItem.IoData.IB8Count, VirtualSubmoduleItem.IoData.IB16Count, VirtualSubmoduleItem.IoData.IB32Count, VirtualSubmoduleItem.IoData.IB64Count,
                                               VirtualSubmoduleItem.IoData.OB8Count, VirtualSubmoduleItem.IoData.OB16Count, VirtualSubmoduleItem.IoData.OB32Count, VirtualSubmoduleItem.IoData.OB64Count, (uint)VirtualSubmoduleItem.ConfigDatas.Length);
                }
                else
                {
                    AIoDevice.WriteFunctionDatas((uint)(confirmCount + 1), SlotNum, ModuleID, DisplayNameByte32, 1, 0, SubModuleID, DisplayNameByte32,
                                              0, 0, 0, 0,
                                              0, 0, 0, 0, (uint)VirtualSubmoduleItem.ConfigDatas.Length);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Submodule position 0 selects the module-level entry, the same entry DoIsDeviceMatch
        /// reads at j = 0 of each row.
        /// </summary>
        public override BoxPconn.Model.BladeIOFunctionDataStruct UploadFunction()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                return AIoDevice.GetModuleFunctionInfo((uint)SlotNum, 0);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// The second argument here is ModuleID, whereas UploadFunction passes a submodule position
        /// of 0.
        /// </summary>
        public override BoxPconn.Model.BladeIOBasicInfoDataStruct UploadBasicInfo()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                return AIoDevice.GetModuleBasicInfo((uint)SlotNum, ModuleID);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Opens the function-data write phase. DoDownloadAllParamsAsync calls it before any
        /// DownloadFunction and closes the phase with FinishWriteFunction, both with the same
        /// confirmCount + 1.
        /// </summary>
        public void StarWriteFunction()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                AIoDevice.WriteFunctionStar((uint)(confirmCount + 1));
            }
            catch (Exception)
            {

                throw;
            }
        }

        public void FinishWriteFunction()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                AIoDevice.WriteFunctionFinish((uint)(confirmCount + 1));
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Its result gates the restart in DoDownloadAllParamsAsync: RestartDevice runs only when
        /// this returns true.
        /// </summary>
        public bool FinishWriteConfig()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                return AIoDevice.WriteConfigFinish();
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Called from the download path only after FinishWriteConfig has returned true; like the
        /// other device calls, it throws when the device is not open.
        /// </summary>
        public void RestartDevice()
        {
            try
            {
                if (!AIoDevice.IsOpened)
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                }
                AIoDevice.RestartDevice();
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Uploads board, module and submodule configuration without first checking that the device
        /// layout matches. Each item's failure is logged under its own name and the walk continues.
        /// A module failure also skips that module's submodules, because they share its try block.
        /// </summary>
        private void DoUploadAllParamsForProjectAsync()
        {
            Action action = () =>
            {
                Logger.Info(DisplayName, LanguageSetting.AIOStringInfo.StartUpload);
                try
                {
                    UploadParams();
                }
                catch (Exception ex)
                {
                    Logger.Error(DisplayName, ex.Message);
                }
                foreach (var module in Modules)
                {
                        try
                        {
                            Logger.Info(module.DisplayName, LanguageSetting.AIOStringInfo.StartUpload);
                            module.UploadParams();
                            foreach (var submodule in module.SubModules)
                            {
                                try
                                {
                                    Logger.Info(submodule.DisplayName, LanguageSetting.AIOStringInfo.StartUpload);
                                    submodule.UploadParams();
                                    Logger.Info(submodule.DisplayName, LanguageSetting.AIOStringInfo.UploadFinish);

                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(submodule.DisplayName, ex.Message);
                                }
                            }

                            Logger.Info(module.DisplayName, LanguageSetting.AIOStringInfo.UploadFinish);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(module.DisplayName, ex.Message);
                        }
                }
                Logger.Info(DisplayName, LanguageSetting.AIOStringInfo.UploadFinish);

            };

            // On success the device is disposed only if this method opened it. An exception from
            // OpenPort or the action disposes it even when the caller had opened it, then
            // rethrows.
            try
            {
                if (!IsOpened)
                {
                    OpenPort();
                    action();
                    Dispose();
                }
                else
                {
                    action();
                }
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Same walk as the project upload, preceded by IsDeviceMatchAsync. A mismatch throws
        /// ErrModuleStruct before anything is read, and the outer catch then disposes the device
        /// and rethrows.
        /// </summary>
        private void DoUploadAllParamsAsync()
        {
            Action action = () =>
            {
                // The match check needs an open device, so it runs inside the action, after
                // OpenPort below has run.
                if (!IsDeviceMatchAsync().GetAwaiter().GetResult())
                {
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrModuleStruct);
                }
                Logger.Info(LanguageSetting.AIOStringInfo.Upload, LanguageSetting.AIOStringInfo.StartUpload);
                try
                {
                    Logger.Info(DisplayName, LanguageSetting.AIOStringInfo.StartUpload);
                    UploadParams();
                }
                catch (Exception ex)
                {
                    Logger.Error(DisplayName, ex.Message);
                }
                foreach (var module in Modules)
                {
                    try
                    {
                        Logger.Info(module.DisplayName, LanguageSetting.AIOStringInfo.StartUpload);
                        module.UploadParams();
                        foreach (var submodule in module.SubModules)
                        {
                            try
                            {
                                Logger.Info(submodule.DisplayName, LanguageSetting.AIOStringInfo.StartUpload);
                                submodule.UploadParams();
                                Logger.Info(submodule.DisplayName, LanguageSetting.AIOStringInfo.UploadFinish);

                            }
                            catch (Exception ex)
                            {
                                Logger.Error(submodule.DisplayName, ex.Message);
                            }
                        }

                        Logger.Info(module.DisplayName, LanguageSetting.AIOStringInfo.UploadFinish);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(module.DisplayName, ex.Message);
                    }
                }
                Logger.Info(DisplayName, LanguageSetting.AIOStringInfo.UploadFinish);

            };

            try
            {
                if (!IsOpened)
                {
                    OpenPort();
                    action();


                    Dispose();
                }
                else
                {
                    action();
                }
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Unlike the uploads, this action has no catch for each item, so any error stops the whole
        /// download and the device keeps only the writes made before it.
        /// </summary>
        private void DoDownloadAllParamsAsync()
        {
            Action action = () =>
            {
                try
                {
                    // The download goes ahead when either the physical layout check or, failing
                    // that, the coupler check passes; ErrModuleStruct is thrown only when both
                    // fail.
                    if (!IsDeviceMatchPhysicsSAsync().GetAwaiter().GetResult())
                    {
                        if (!IsCouplerMatchAsync().GetAwaiter().GetResult())
                        {
                            throw new Exception(LanguageSetting.AIOStringInfo.ErrModuleStruct);
                        }
                    }

                    Logger.Info(LanguageSetting.AIOStringInfo.Download, LanguageSetting.AIOStringInfo.StartDownloadFunction);
                    // Function data for the board, then for each module followed by its
                    // submodules, is sent between the start and finish calls, before any
                    // configuration data.
                    StarWriteFunction();
                    DownloadFunction();
                    foreach (var module in Modules)
                    {
                        module.DownloadFunction();

                        foreach (var submodule in module.SubModules)
                        {

                            submodule.DownloadFunction();
                        }
                    }
                    FinishWriteFunction();
                    Logger.Info(LanguageSetting.AIOStringInfo.Download, String.Format(LanguageSetting.AIOStringInfo.DownloadModuleConfigData, ""));
                    // Configuration data follows the same order: board first, then each module
                    // followed by its submodules.
                    DownloadParams();
                    foreach (var module in Modules)
                    {
                        module.DownloadParams();

                        foreach (var submodule in module.SubModules)
                        {
                            submodule.DownloadParams();
                        }
                    }
                    // The restart and its message happen only when finishing the configuration
                    // write returns true; the success message is logged either way.
                    if (FinishWriteConfig())
                    {
                        RestartDevice();
                        Logger.Info(LanguageSetting.AIOStringInfo.Download, LanguageSetting.AIOStringInfo.MsgConfigDownloadAndRestart);

                    }
                    Logger.Info(LanguageSetting.AIOStringInfo.Download, LanguageSetting.AIOStringInfo.MsgDownloadConfigSuccess);
                }
                catch (Exception)
                {

                    throw;
                }
            };

            try
            {
                if (!IsOpened)
                {
                    OpenPort();
                    action();


                    Dispose();
                }
                else
                {
                    action();
                }
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }


        /// <summary>
        /// Reads the device's function table into rows: row 0 is the board and each later row a
        /// module, and within a row entry 0 is the module itself and later entries its submodules.
        /// It returns false with a logged reason at the first mismatch in module count, submodule
        /// count per module, board ModuleID, or the ID of any module or submodule matched by slot.
        /// Any exception is logged and also gives false.
        /// </summary>
        private bool DoIsDeviceMatch()
        {
            try
            {
                if (!_aioDevice.IsOpened)
                {
                    Logger.Error(DisplayName, LanguageSetting.AIOStringInfo.ErrDeviceIsNotOpen);
                    return false;
                }
                var allBladeIOFunctionDataStructs = new List<List<BoxPconn.Model.BladeIOFunctionDataStruct>>();
                List < BoxPconn.Model.BladeIOFunctionDataStruct> bladeIOFunctionDataStructs;
                BoxPconn.Model.BladeIOFunctionDataStruct bladeIOFunctionDataStruct= new BoxPconn.Model.BladeIOFunctionDataStruct();
                // Starts at 1 so row 0 is read; the bound is then replaced by the ModuleCount the
                // board reports, which counts the board's row. Example: ModuleCount 3 reads rows
                // 0, 1 and 2, giving 2 connected modules.
                uint modulecount = 1;
                for (uint i = 0; i < modulecount; i++)
                {
                    bladeIOFunctionDataStructs = new List<BoxPconn.Model.BladeIOFunctionDataStruct>();
                    // Also starts at 1 so entry 0 is read. Its SubmoduleCount then sets how many
                    // entries the row gets, entry 0 included, so SubmoduleCount 3 means 2
                    // submodules. A reported 0 ends the row after entry 0.
                    uint subModulecount = 1;
                    for (uint j = 0; j < subModulecount; j++)
                    {
                        bladeIOFunctionDataStruct = new BoxPconn.Model.BladeIOFunctionDataStruct();
                        bladeIOFunctionDataStruct = _aioDevice.GetModuleFunctionInfo(i, j);
                        if (i==0&&j==0)
                        {
                            //获取通讯板带的从站数量
                            modulecount= bladeIOFunctionDataStruct.ModuleCount;
                        }
                        if (j == 0)
                        {
                            subModulecount= bladeIOFunctionDataStruct.SubmoduleCount;
                        }
                        bladeIOFunctionDataStructs.Add(bladeIOFunctionDataStruct);
                    }
                    allBladeIOFunctionDataStructs.Add(bladeIOFunctionDataStructs);
                }

                // Row 0 is the board, so it is left out of the module count compared with
                // confirmCount.
                var connectModuleCount = allBladeIOFunctionDataStructs.Count - 1;
                var confirmConnModuleCount = confirmCount;
                // Modules with IsSpecial true are left out of the comparison; null or false means
                // included.
                var models = new ObservableCollection<ModuleModel>(Modules.Where(m => m.IsSpecial != true));

                if (connectModuleCount != confirmConnModuleCount)
                {
                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.ModuleCountNotMatch, connectModuleCount.ToString(), confirmConnModuleCount.ToString()));
                    return false;
                }

                int subModuleCount = 0;
                // This pass pairs device rows with models by position, not slot: row i goes with
                // the (i-1)th non-special model. If there are fewer models than rows, the indexing
                // throws and the catch below returns false.
                for (int i = 1; i <= connectModuleCount; i++)
                {
                    subModuleCount = allBladeIOFunctionDataStructs[i].Count - 1;
                    if (subModuleCount != models[i - 1].SubModules.Count())
                    {
                        Logger.Error(models[i - 1].DisplayName, string.Format(LanguageSetting.AIOStringInfo.SubModuleCountNotMatch, subModuleCount.ToString(), models[i - 1].SubModules.Count.ToString()));
                        return false;
                    }
                }

                // On a board ID mismatch, the device's entry is stored on this board before
                // returning, and both IDs are logged in hexadecimal.
                if (allBladeIOFunctionDataStructs[0][0].ModuleID != ModuleID)
                {
                    BladeIOFunctionData = allBladeIOFunctionDataStructs[0][0];
                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, "通讯网关", allBladeIOFunctionDataStructs[0][0].ModuleID.ToString("X"), ModuleID.ToString("X")));
                    return false;
                }

                //以插槽号为基础对模块进行比较
                for (int i = 1; i <= connectModuleCount; i++)
                {
                    // Matching is by the SlotNum in the row's entry 0. The first model with that
                    // slot is taken, so a later model with a duplicate slot number is never
                    // compared.
                    var moduleModelSameSlotNum = models.Cast<ModuleModel>().Where(m => m.SlotNum == allBladeIOFunctionDataStructs[i][0].SlotNum).FirstOrDefault();
                    if (moduleModelSameSlotNum != null)
                    {
                        if (allBladeIOFunctionDataStructs[i][0].ModuleID != moduleModelSameSlotNum.ModuleID)
                        {
                            // The device data goes to the module matched by slot.
                            moduleModelSameSlotNum.BladeIOFunctionData = allBladeIOFunctionDataStructs[i][0];
                            // The label in this message is the row index i followed by '#', not
                            // the slot number.
                            Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, i.ToString()+"#", allBladeIOFunctionDataStructs[i][0].ModuleID.ToString("X"), moduleModelSameSlotNum.ModuleID.ToString("X")));
                            return false;
                        }
                        else
                        {
                            // Each matched module keeps its device entry even if a later row
                            // fails, so a false result can leave some modules updated.
                            moduleModelSameSlotNum.BladeIOFunctionData = allBladeIOFunctionDataStructs[i][0];
                        }

                        subModuleCount = allBladeIOFunctionDataStructs[i].Count - 1;
                        for (int j = 1; j <= subModuleCount; j++)
                        {
                            // Submodules are looked up by SubSlotNum within the slot-matched
                            // module. Unlike the module case, an ID mismatch returns without
                            // storing the device entry.
                            var submoduleModelSameSlotNum= moduleModelSameSlotNum.SubModules.Cast<SubmoduleModel>().Where(m=>m.SubSlotNum==allBladeIOFunctionDataStructs[i][j].SubSlotNum).FirstOrDefault();
                            if (submoduleModelSameSlotNum != null)
                            {
                                if (allBladeIOFunctionDataStructs[i][j].SubModuleID != submoduleModelSameSlotNum.SubModuleID)
                                {
                                    Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.StationModuleIDNotMatch, i.ToString()+"#"+ j.ToString(), allBladeIOFunctionDataStructs[i][j].SubModuleID.ToString("X"), submoduleModelSameSlotNum.SubModuleID.ToString("X")));
                                    return false;
                                }
                                submoduleModelSameSlotNum.BladeIOFunctionData = allBladeIOFunctionDataStructs[i][j];
                            }
                            else
                            {
                                Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.SlotNoModule, allBladeIOFunctionDataStructs[i][j].SlotNum.ToString()+"#"+ allBladeIOFunctionDataStructs[i][j].SubSlotNum.ToString()));
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // A device row whose slot has no configured non-special module fails the
                        // check.
                        Logger.Error(DisplayName, string.Format(LanguageSetting.AIOStringInfo.SlotNoModule, allBladeIOFunctionDataStructs[i][0].SlotNum.ToString()+"#"));
                        return false;

                    }
                    
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as an out-of-range index from the positional pass, is logged
                // under the consistency-check label and yields false.
                Logger.Error(LanguageSetting.AIOStringInfo.ConsistencyChecking, ex.Message);
            }
            return false;
        }

    }
    
}
