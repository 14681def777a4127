/*
 * Handles the menu and toolbar actions of a comm board node in a project tree: deleting it,
 * pasting a copied module into it, moving it up or down among its siblings, and requesting a map
 * export. Whether the board is online decides most of these actions. UpdataMenuItems toggles the
 * context menu entries, and UpdataToolMenu rebuilds the tool button models and broadcasts them
 * when the node is selected. Delete, up and down change a parent Children collection and then call
 * ProjectsNode.UpdataChildMenu. Paste rebuilds the module held in ProjectsNode.Main.CopyNode,
 * detaching collection-change handlers while it does so.
 */
using RenveLix.Model;
using RenveLix.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageSetting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public partial class CommBoardViewModel :AioNodeViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dodelete()
        {
            // Only an OK answer goes on; Cancel or closing the dialog leaves the node untouched.
            if (MessageBox.Show(string.Format(AIOStringInfo.DoDelete, NodeName), AIOStringInfo.Caption, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // An online board is never removed; the request only logs a warning.
                if (IsOnline)
                {
                    Logger.Warning(AIOStringInfo.NotIncludeOnlien);
                }
                else
                {
                    this.Offline();
                    // The index is read before Remove so that the sibling sliding into this slot
                    // can be selected. With A, B, C, deleting B (index 1) leaves a count of 2,
                    // which is above 1, so C is selected. Deleting C (index 2) fails that test, so
                    // the last child, B, is selected. Deleting the only child selects nothing.
                    int index = _projectsViewModel.Children.IndexOf(this);                   
                    _projectsViewModel.Children.Remove(this);
                    ProjectsNode.UpdataChildMenu();
                    Logger.Info(NodeName, AIOStringInfo.CommboardDelete);

                    if (_projectsViewModel.Children.Count() > index)
                    {
                        _projectsViewModel.Children[index].IsSelected = true;
                    }
                    else if (_projectsViewModel.Children.Count() > 0)
                    {
                        _projectsViewModel.Children.Last().IsSelected = true;

                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void UpdataMenuItems()
        {
            // Online and Offline are shown one at a time, and the editing entries are enabled only
            // while offline.
            _onlineMenu.Visiable = !IsOnline;
            _offlineMenu.Visiable = IsOnline;
            _addmoduleMenu.Enable = !IsOnline;
            _upLoadParamMenu.Enable = !IsOnline;
            _downLoadParamMenu.Enable = !IsOnline;
            _deleteMenu.Enable = !IsOnline;
            _renameMenu.Enable = !IsOnline;
            // Up is disabled for the first child and Down for the last, so a lone child has both
            // disabled.
            _up.Enable = ProjectsNode.Children.IndexOf(this) != 0;
            _down.Enable = !(ProjectsNode.Children.IndexOf(this) == ProjectsNode.Children.Count() - 1);
            _exportMap.Enable = true;
            // The protocol match ignores case. For other protocols _exportEDS.Enable is not
            // touched here.
            if(Protocol.ToLower()=="ethernetip")
            {
                _exportEDS.Enable = true;
            }
            
            // Paste is allowed only offline, and only when the copied node is a ModuleViewModel.
            if (IsOnline|| (!(ProjectsNode.Main.CopyNode is ModuleViewModel)))
            {
                _paste.Enable = false;
            }
            else
            {
                _paste.Enable = true;
            }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void UpdataToolMenu()
        {
            // Each call makes new button models, and the second argument is the enabled flag.
            // OfflineTool is enabled only when online, while Copy and the export buttons are
            // always enabled.
            moduleConfig = new ModuleConfig(this, !IsOnline);
            online = new OnlineTool(this, !IsOnline);
            upload = new Upload(this, !IsOnline);
            download = new Download(this, !IsOnline);
            delete = new Delete(this, !IsOnline);
            rename = new Rename(this, !IsOnline);
            offlineTool = new OfflineTool(this, IsOnline);
            copy = new Copy(this, true);

            // Uses the same paste rule as UpdataMenuItems: the copied node must be a module and
            // the board must be offline.
            if ((ProjectsNode.Main.CopyNode is ModuleViewModel) && (!IsOnline))
            {
                paste = new Paste(this, true);
            }
            else
            {
                paste = new Paste(this, false);
            }
            _up.Enable = ProjectsNode.Children.IndexOf(this) !=0;
            up = new Up(this, ProjectsNode.Children.IndexOf(this) != 0);
            down = new Down(this, !(ProjectsNode.Children.IndexOf(this) == ProjectsNode.Children.Count() -1 ));
            exportMap = new ExportMap(this,true);
            // For protocols other than EtherNet/IP, exportEDS keeps whatever it held before, but
            // it is not added to the list below.
            if (Protocol.ToLower() == "ethernetip")
            {
                exportEDS = new ExportEDS(this, true);
            }
            exportDocument = new ExportDocument(this, true);

            // The button list is emptied and refilled in this fixed order on every call, so
            // repeated calls do not pile up duplicates.
            ToolMenu.toolMenuButtonModels.Clear();
            ToolMenu.toolMenuButtonModels.Add(moduleConfig);
            ToolMenu.toolMenuButtonModels.Add(online);   
            ToolMenu.toolMenuButtonModels.Add(offlineTool);       
            ToolMenu.toolMenuButtonModels.Add(upload);
            ToolMenu.toolMenuButtonModels.Add(download);
            ToolMenu.toolMenuButtonModels.Add(delete);
            ToolMenu.toolMenuButtonModels.Add(rename);
            ToolMenu.toolMenuButtonModels.Add(copy);
            ToolMenu.toolMenuButtonModels.Add(paste);
            ToolMenu.toolMenuButtonModels.Add(up);
            ToolMenu.toolMenuButtonModels.Add(down);
            ToolMenu.toolMenuButtonModels.Add(exportMap);
            if (Protocol.ToLower() == "ethernetip")
            {
                ToolMenu.toolMenuButtonModels.Add(exportEDS);
            }
            ToolMenu.toolMenuButtonModels.Add(exportDocument);
            this.RaisePropertyChanged("ToolMenu");
            if(this.IsSelected)
            {
                // Only a selected node broadcasts its rebuilt toolbar under the "ToolMenuUpdate"
                // token.
                Messenger.Default.Send(ToolMenu, "ToolMenuUpdate");
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoPaste()
        {
            if (ProjectsNode.Main.CopyNode is ModuleViewModel)
            {
                ModuleViewModel module = ProjectsNode.Main.CopyNode as ModuleViewModel;
                // If the slot and power check fails, nothing is pasted and nothing is logged.
                if (this.CommBoard.CheckSlotAndPower(module.Module.ModuleItem))
                {
                    ModuleModel module_ = new ModuleModel(CommBoard, module.Module.ModuleItem);
                    module_.DisplayName = module.Module.DisplayName;
                    module_.VirtualSubmoduleItem.ConfigDatas = module.Module.VirtualSubmoduleItem.ConfigDatas;
                    // When the source board and this board differ in byte order, the config data
                    // is converted. If conversion throws, the error is logged and the unconverted
                    // data stays.
                    if(CommBoard.IsBigEndian!=module.Module.Commboard.IsBigEndian)
                    {
                        try
                        {
                            module_.VirtualSubmoduleItem.ConfigDatas = module_.VirtualSubmoduleItem.ChangeBigEndian();
                        }
                        catch (Exception e)
                        {
                            Logger.Error(module_.DisplayName, e.Message);
                        }
                    }  
                    // Handlers are detached so that adding submodules and the module raises no
                    // per-item handling. The Do... methods below then run once on the finished
                    // module, after which the handlers are reattached.
                    CommBoard.Modules.CollectionChanged -= this.CommBoard.Submodules_CollectionChanged;
                    module_.SubModules.CollectionChanged -= module_.Submodules_CollectionChanged;

                    foreach (var sub in module.Module.SubModules)
                    {
                        // Each submodule is recreated from its ID string, and its name and config
                        // data come from the source; the byte order is converted the same way as
                        // the module's.
                        var subModule = module_.AddSubModule(sub.SubModuleIDString);
                        subModule.DisplayName = sub.DisplayName;
                        subModule.VirtualSubmoduleItem.ConfigDatas = sub.VirtualSubmoduleItem.ConfigDatas;
                        if (CommBoard.IsBigEndian != module.Module.Commboard.IsBigEndian)
                        {
                            try
                            {
                                subModule.VirtualSubmoduleItem.ConfigDatas = subModule.VirtualSubmoduleItem.ChangeBigEndian();
                            }
                            catch (Exception e)
                            {
                                Logger.Error(subModule.DisplayName, e.Message);
                            }
                        }
                    }

                    Logger.Info(this.NodeName, AIOStringInfo.Paste);
                    CommBoard.Modules.Add(module_);
                    // The module's own submodule handling runs before the board's, and addresses
                    // are recalculated only after the new module is in CommBoard.Modules.
                    module_.DoSubmodules_CollectionChanged();
                    CommBoard.DoSubmodules_CollectionChanged();
                  
                    CommBoard.UpdateItemAddress();
                    module_.SubModules.CollectionChanged += module_.Submodules_CollectionChanged;
                    CommBoard.Modules.CollectionChanged += this.CommBoard.Submodules_CollectionChanged;
                    this.CommBoard.RaisePropertyChanged("commboard");
                }
            }
            else
            {
                Logger.Error(this.NodeName, AIOStringInfo.NoModule);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoUp()
        {
            int index = ProjectsNode.Children.IndexOf(this);
            // At index 0 the move is skipped, so the top node stays put and no log or menu refresh
            // happens.
            if (index != 0)
            {
                ProjectsNode.Children.Move(index, index - 1);
                Logger.Info(this.NodeName, AIOStringInfo.Up);
                ProjectsNode.UpdataChildMenu();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoDown()
        {
            int index = ProjectsNode.Children.IndexOf(this);
            // The last child is not moved, and no log or menu refresh happens.
            if (index != ProjectsNode.Children.Count()-1)
            {
                ProjectsNode.Children.Move(index, index + 1);
                Logger.Info(this.NodeName, AIOStringInfo.Down);
                ProjectsNode.UpdataChildMenu();
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoExportMap()
        {
            // Only broadcasts an empty string under the "ExportMap" token; this node does no
            // export work itself.
            Messenger.Default.Send("", "ExportMap");
        }
    }
}
