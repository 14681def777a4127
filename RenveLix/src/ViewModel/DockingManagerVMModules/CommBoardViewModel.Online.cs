/*
 * Connects the communication board to this view model, disconnects it, and moves parameter sets to
 * and from the device. Online opens the port and checks asynchronously whether the device matches.
 * On a match it copies the display name, refreshes the image data, resets the timer state, starts
 * the online timer at the board's refresh period, and then sets IsOnline. On a mismatch or a
 * failed check it disposes the board. TryOnline, UploadParams and DownLoadParams are async void
 * wrappers that log exceptions as warnings; the two transfers do nothing unless IsOnline is true.
 * Offline stops the timer and clears IsOnline before it disposes the board.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using Microsoft.Win32;
using GSDPro;
using LanguageSetting;
using System.Timers;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public partial class CommBoardViewModel : AioNodeViewModel
    {
        #region Online

        private async Task Online()
        {
            try
            {

                // A serial-port board that is already open returns at once, without reopening the
                // port or checking the device again.
                if (CommBoard.SelectInterface == LanguageSetting.AIOStringInfo.SerialPort && CommBoard.IsOpened)
                { return; }
                CommBoard.OpenPort();

                bool _match;
                // If the match check throws, the board is disposed and the original exception is
                // rethrown to the caller.
                try
                {
                    _match = await CommBoard.IsDeviceMatchForOnlineAsync();
                }
                catch
                {
                    CommBoard.Dispose();
                    throw;
                }
                if (_match)
                {
                    Image.AIoInfo.ModuleName = CommBoard.DisplayName;
                    UpdataImageOnlineData();
                    // The counter and the shown flag are reset to 0 and false before the timer
                    // starts, so each online session begins from the same state.
                    _inTimer = 0;
                    _showedOnline = false;
                    _onlineTimer.Interval = CommBoard.RefreshPeriod;
                    _onlineTimer.Enabled = true;
                    _onlineTimer.Start();
                    IsOnline = true;
                }
                else
                {
                    // A mismatched device is disposed and IsOnline is cleared before the structure
                    // error is thrown, so TryOnline logs that error as a warning.
                    CommBoard.Dispose();
                    IsOnline = false;
                    throw new Exception(LanguageSetting.AIOStringInfo.ErrModuleStruct);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Because this is async void, callers cannot await it, and any exception from Online is
        /// caught and logged here instead.
        /// </summary>
        private async void TryOnline()
        {
            try
            {
                await Online();
            }
            catch (Exception ex)
            {
                Logger.Warning(NodeName, ex.Message);
            }
        }
        public async void Offline()
        {
            try
            {
                _onlineTimer.Stop();
                _onlineTimer.Enabled = false;
                IsOnline = false;
                await Task.Factory.StartNew(() =>
                {
                });
                CommBoard.Dispose();
                Logger.Info(NodeName, LanguageSetting.AIOStringInfo.MsgDeviceOffOnline);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        #endregion





        #region Function

        private async void UploadParams()
        {

            try
            {
                if (IsOnline)
                {
                    await CommBoard.UploadAllParamsAsync();
                    Logger.Info(NodeName, LanguageSetting.AIOStringInfo.MsgUploadConfigSuccess);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(NodeName, ex.Message);
            }
        }
        private async void DownLoadParams()
        {
            try
            {
                if (IsOnline)
                {
                    UpdateInstallationInfo();
                    // Installation info is refreshed first. If the slot or power check then fails,
                    // the download stops with a warning and no parameters are sent.
                    if (!CommBoard.CheckSlotAllowdAndPower())
                    {
                        Logger.Warning(LanguageSetting.AIOStringInfo.Download, LanguageSetting.AIOStringInfo.DownloadStopped);
                        return;
                    }
                    await CommBoard.DownloadAllParamsAsync();

                }
            }
            catch (Exception ex)
            {
                Logger.Warning(NodeName, ex.Message);
            }
        }
        #endregion
    }
}
