/*
 * Extends the tree node with the panels belonging to a device node: image, parameter, process
 * image, address map and tool menu views. Every node gets its own GUID string at construction and
 * a new ToolMenuViewModel. The other panels stay null until a subclass assigns them through the
 * protected setters. ShowInPropertyGird holds any observable object and can be set from outside.
 */
using RenveLix.LSResourceProvider;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    /// <summary>
    /// Closes the recursive generic so the node can be used as a concrete tree node type.
    /// </summary>
    public class AioNodeViewModel : AioNodeViewModel<AioNodeViewModel>
    {
    }

    public class AioNodeViewModel<T> : BaseNodeViewModel<T>  where T : AioNodeViewModel<T>
    {
   
        /// <summary>
        /// Fixed at construction and read-only, so the value identifies one node instance for its
        /// whole life.
        /// </summary>
        private readonly string nodeGuid;

        private ImageViewModel image;
        private ParameterViewModel parameter;

        private ProcessImageViewModel processImage;
        private AddressMapViewModel addressMap;
        private ToolMenuViewModel toolMenu;

        /// <summary>
        /// 从属性窗口显示
        /// </summary>
        private ObservableObject showInPropertyGird;


        public AioNodeViewModel()
        {
            this.toolMenu = new ToolMenuViewModel();
            // Guid.ToString() gives the 36-character hyphenated form.
            nodeGuid = System.Guid.NewGuid().ToString();
        }
        public string NodeGuid
        {
            get { return nodeGuid; }
        }

        public ImageViewModel Image
        {
            get { return image; }
            protected set { this.image = value; }
        }
        public ParameterViewModel Parameter
        {
            get { return parameter; }
            protected set { this.parameter = value; }
        }
        public ProcessImageViewModel ProcessImage
        {
            get { return processImage; }
            protected set { this.processImage = value; }
        }
        public AddressMapViewModel AddressMap
        {
            get { return addressMap; }
            protected set { this.addressMap = value; }
        }


        public ToolMenuViewModel ToolMenu
        {
            get { return toolMenu; }
            protected set { this.toolMenu = value; }
        }

        public ObservableObject ShowInPropertyGird
        {
            get { return showInPropertyGird; }
            set { showInPropertyGird = value; }
        }
    }
}
