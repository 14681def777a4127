/*
 * Models one submodule of a module and moves its data between the project and the station. Its
 * slot, device, byte order and link all come from the parent ModuleModel, and its position in the
 * parent's SubModules list gives its subslot. Most transfer methods check ModuleInfo.ConfigConfirm
 * and that the device is open, then call AIoDevice with the parent's slot, the subslot and the
 * module and submodule IDs. The async upload and download run these calls on a pool thread inside
 * OnOpenPort, after the coupler confirms the station's structure, and the download writes the
 * function block before the configuration.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using BoxPconn;
using BoxPconn.Model;
using GSDPro;
using LanguageSetting;

namespace RenveLix.Model
{
    /// <summary>
    /// A submodule in one of a module's subslots. On the station it is addressed by the module's
    /// slot and ID and by its own subslot (SlotNum, counted from 1; subslot 0 is the module) and
    /// ID.
    /// </summary>
    public class SubmoduleModel : AioBoxbase
    {
        /// <summary>
        /// The parent module, read on every access for slot, device, byte order and link, so the
        /// submodule always follows the parent's current state.
        /// </summary>
        private readonly ModuleModel _moduleModel;
        private readonly SubmoduleItem _submoduleItem;

        /// <summary>
        /// SubmoduleIdentNumber is parsed as hex, so "1A" gives 26 and a 0x prefix is accepted;
        /// text that is not hex throws FormatException before any field is set.
        /// </summary>
        public SubmoduleModel(ModuleModel moduleModel, SubmoduleItem submoduleItem)
            : base(moduleModel.ModuleID, Convert.ToUInt32(submoduleItem.SubmoduleIdentNumber, 16), new ModuleInfoModel(submoduleItem.ModuleInfo))
        {
            _moduleModel = moduleModel;
            _submoduleItem = submoduleItem;
            VirtualSubmoduleItem = new VirtualSubmoduleItemModel(this, submoduleItem);
        }

        [Browsable(false)]
        public ILog Logger => LoggerFactory.GetLogger();
        [Browsable(false)]
        public ModuleModel ModuleModel => _moduleModel;
        [Browsable(false)]
        public SubmoduleItem SubmoduleItemItem => _submoduleItem;
        [Browsable(false)]
        public string SubModuleIDString => _submoduleItem.ID;
        [Browsable(false)]
        public string EnglishName => _submoduleItem.ModuleInfo.OrderNumber.Value;
        internal override bool IsBigEndian => _moduleModel.IsBigEndian;
        public override AIODevice AIoDevice => _moduleModel.AIoDevice;

        [DisplayName("插槽号")]
        public override byte SlotNum => (byte)(_moduleModel.SubModules.IndexOf(this) + 1);

        [Browsable(false)]
        public byte SubSlotNum => SlotNum;

        private CommBoardModel Commboard => _moduleModel.Commboard;

        public override void DownloadParams()
        {
            // An unconfirmed configuration is skipped silently, with no error.
            if (ModuleInfo.ConfigConfirm)
            {
                if (!AIoDevice.IsOpened)
                    throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                AIoDevice.SetConfigsDatas(_moduleModel.SlotNum, SubSlotNum, ModuleID, SubModuleID, VirtualSubmoduleItem.ConfigDatas);
            }
        }

        public override void UploadParams()
        {
            if (ModuleInfo.ConfigConfirm)
            {
                if (!AIoDevice.IsOpened)
                    throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                // Asks for as many bytes as the current ConfigDatas holds and replaces that array
                // with the reply.
                VirtualSubmoduleItem.ConfigDatas = AIoDevice.GetConfigsDatas(_moduleModel.SlotNum, ModuleID, SubSlotNum, SubModuleID, (uint)VirtualSubmoduleItem.ConfigDatas.Length);
            }
        }

        public override void DownloadFunction()
        {
            if (ModuleInfo.ConfigConfirm)
            {
                if (!AIoDevice.IsOpened)
                    throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                IoDataModel io = VirtualSubmoduleItem.IoData;
                // The first count is the coupler's confirmCount plus one, and the fifth is the
                // parent's submodule count plus one, which includes subslot 0, the module itself;
                // without IoData all eight I/O counts go as zero.
                AIoDevice.WriteFunctionDatas((uint)(Commboard.confirmCount + 1), _moduleModel.SlotNum, ModuleID, _moduleModel.DisplayNameByte32,
                    (uint)(_moduleModel.SubModules.Count + 1), SubSlotNum, SubModuleID, DisplayNameByte32,
                    io?.IB8Count ?? 0, io?.IB16Count ?? 0, io?.IB32Count ?? 0, io?.IB64Count ?? 0,
                    io?.OB8Count ?? 0, io?.OB16Count ?? 0, io?.OB32Count ?? 0, io?.OB64Count ?? 0,
                    (uint)VirtualSubmoduleItem.ConfigDatas.Length);
            }
        }

        public override BladeIOFunctionDataStruct UploadFunction()
        {
            // Unlike the other transfers, this one runs without the ConfigConfirm check.
            if (!AIoDevice.IsOpened)
                throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
            return AIoDevice.GetModuleFunctionInfo(_moduleModel.SlotNum, SubSlotNum);
        }

        public override void DownloadProcessParams()
        {
            IoDataModel io = VirtualSubmoduleItem.IoData;
            // There is no open-device check here, since OnOpenPort opens the link when it is
            // closed; nothing is sent when IoData or its OutputDatas is null, and the bytes sent
            // are OutputDatasTemp.
            if (ModuleInfo.ConfigConfirm && io?.OutputDatas != null)
            {
                OnOpenPort(() => AIoDevice.WriteProcessDatas(_moduleModel.SlotNum, SubSlotNum, ModuleID, SubModuleID, io.OB8Count, io.OB16Count, io.OB32Count, io.OB64Count, io.OutputDatasTemp));
            }
        }

        public override void UploadProcessParams()
        {
            if (ModuleInfo.ConfigConfirm)
            {
                if (!AIoDevice.IsOpened)
                    throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
                IoDataModel io = VirtualSubmoduleItem.IoData;
                // Without IoData nothing is read and no error is raised.
                if (io == null)
                    return;
                ProcessData processDatas = AIoDevice.ReadProcessDatas(_moduleModel.SlotNum, SubSlotNum, ModuleID, SubModuleID,
                    io.IB8Count, io.IB16Count, io.IB32Count, io.IB64Count, io.OB8Count, io.OB16Count, io.OB32Count, io.OB64Count);
                // A null array in the reply leaves the current data in place.
                if (processDatas.InputDatas != null)
                    io.InputDatas = processDatas.InputDatas;
                if (processDatas.OutputDatas != null)
                    io.OutputDatas = processDatas.OutputDatas;
            }
        }

        public override BladeIOBasicInfoDataStruct UploadBasicInfo()
        {
            if (!AIoDevice.IsOpened)
                throw (new Exception(AIOStringInfo.ErrDeviceIsNotOpen));
            // Only the parent's slot and module ID are passed; no subslot or submodule ID goes
            // with this request.
            return AIoDevice.GetModuleBasicInfo(_moduleModel.SlotNum, ModuleID);
        }

        public Task UploadAllParamsAsync()
        {
            // Runs on a pool thread, and IsDeviceMatchAsync is waited on synchronously there; any
            // exception, the structure mismatch included, faults the returned Task instead of
            // reaching the caller directly.
            return Task.Factory.StartNew(() => OnOpenPort(() =>
            {
                if (!Commboard.IsDeviceMatchAsync(this).GetAwaiter().GetResult())
                    throw (new Exception(AIOStringInfo.ErrModuleStruct));
                Logger.Info(AIOStringInfo.Upload, AIOStringInfo.StartUpload);
                UploadParams();
                Logger.Info(AIOStringInfo.Upload, AIOStringInfo.UploadFinish);
            }));
        }

        /// <summary>
        /// Writes the submodule's function and configuration, and restarts the station when it
        /// asks.
        /// </summary>
        public Task DownloadAllParamsAsync()
        {
            return Task.Factory.StartNew(() => OnOpenPort(() =>
            {
                if (!Commboard.IsDeviceMatchAsync(this).GetAwaiter().GetResult())
                    throw (new Exception(AIOStringInfo.ErrModuleStruct));
                Logger.Info(AIOStringInfo.Download, AIOStringInfo.StartDownloadFunction);
                // The function block is written between StarWriteFunction and FinishWriteFunction,
                // and only after that the configuration; the result of FinishWriteConfig decides
                // the restart.
                Commboard.StarWriteFunction();
                DownloadFunction();
                Commboard.FinishWriteFunction();
                Logger.Info(AIOStringInfo.Download, string.Format(AIOStringInfo.DownloadModuleConfigData, ""));
                DownloadParams();
                if (Commboard.FinishWriteConfig())
                {
                    Commboard.RestartDevice();
                    Logger.Info(AIOStringInfo.Download, AIOStringInfo.MsgConfigDownloadAndRestart);
                }
                Logger.Info(AIOStringInfo.Download, AIOStringInfo.DownloadFinish);
            }));
        }

        /// <summary>
        /// Runs action on the open link, opening and closing it around the action when it is
        /// closed.
        /// </summary>
        private void OnOpenPort(Action action)
        {
            try
            {
                // A link opened here is closed after the action, while one that was already open
                // stays open after success.
                if (!Commboard.IsOpened)
                {
                    Commboard.OpenPort();
                    action();
                    Commboard.Dispose();
                }
                else
                {
                    action();
                }
            }
            catch (Exception)
            {
                // Any failure closes the link, even one the caller had opened, and the rethrow
                // keeps the stack trace.
                Commboard.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Tells the views that the parameters were read anew.
        /// </summary>
        public void ReloadParams()
        {
            RaisePropertyChanged(() => VirtualSubmoduleItem);
        }
    }
}
