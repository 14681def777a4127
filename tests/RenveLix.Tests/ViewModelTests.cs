using System;
using System.Linq;
using LanguageSetting;
using RenveLix.Model;
using RenveLix.ViewModel;
using RenveLix.ViewModel.DockingManagerVMModules;
using Xunit;

namespace RenveLix.Tests
{
    /// <summary>
    /// The view models that run on plain .NET. The tree nodes (projects, couplers, modules,
    /// submodules, ModuleInfoTemp) and MainViewModel hold WPF types, so they can't be loaded
    /// here; their jobs rest on the model code of ModelTests.
    /// </summary>
    [Collection("Profile")]
    public class ViewModelTests
    {
        [Fact]
        public void NewProjectDialogRefusesNamesItsRulesRefuse()
        {
            // OK itself shows a message box on failure, so it can't run here; the name rules can.
            CreateNewProjectVm dialog = new CreateNewProjectVm { ProjectName = "Line A" };
            Assert.Equal(AIOStringInfo.ErrDigtStartName, Assert.ThrowsAny<Exception>(() => dialog.ProjectName = "1st line").Message);
            Assert.Equal(AIOStringInfo.ErrEmptyOrNullName, Assert.ThrowsAny<Exception>(() => dialog.ProjectName = "").Message);
            Assert.Equal(string.Format(AIOStringInfo.ErrOutofRangeName, 32), Assert.ThrowsAny<Exception>(() => dialog.ProjectName = new string('x', 33)).Message);
            Assert.Equal("Line A", dialog.ProjectName);
        }

        [Fact]
        public void UpdateAllValueCopiesTheSelectedValueToItsRecord()
        {
            ModuleModel ai4 = ModelTests.Coupler(ModelTests.Gateway).AddModule(0x2003);
            RefModel[] ranges = ai4.VirtualSubmoduleItem.RecordDataList[0].RefList.ToArray();
            ranges[1].DatasText = "2";
            ranges[1].IsSelect = true;

            new ParameterViewModel(ai4.VirtualSubmoduleItem).UpdateAllValueCommand.Execute(null);

            Assert.Equal(new[] { "2", "2", "2", "2" }, ranges.Select(r => r.DatasText));
            Assert.Equal(new byte[] { 2, 2, 2, 2, 10, 0, 0, 0 }, ai4.VirtualSubmoduleItem.ConfigDatas);
        }

        [Fact]
        public void RenameDialogRenamesAStationNode()
        {
            CommBoardModel board = ModelTests.Coupler(ModelTests.Gateway);
            RenameViewModel dialog = new RenameViewModel();
            dialog.InitRenameObject(board);
            Assert.Equal("Gateway coupler", dialog.CurrentName);

            dialog.NewName = "Line A coupler";
            dialog.OKClickCommand.Execute(null);

            Assert.Equal("Line A coupler", board.DisplayName);
            Assert.True(dialog.DialogResult);
        }
    }
}
