using System.Collections.Generic;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// A saved project file (XML, BZip2-packed): its projects, their couplers, modules and
    /// submodules, each with its ID, name and configuration bytes (hex).
    /// </summary>
    public class AioBoxProfile
    {
        public AioBoxProfile()
        {
            Project = new List<AioBoxProfileProject>();
        }

        public string Name { get; set; }
        public string Ver { get; set; }
        public List<AioBoxProfileProject> Project { get; set; }
    }

    /// <summary>
    /// One project; saved alone, it is the station file of one project (Constant.ModuleExtension).
    /// </summary>
    public class AioBoxProfileProject
    {
        public AioBoxProfileProject()
        {
            Commboard = new List<AioBoxProfileProjectCommboard>();
        }

        public string Name { get; set; }
        public List<AioBoxProfileProjectCommboard> Commboard { get; set; }
    }

    public class AioBoxProfileProjectCommboard
    {
        public AioBoxProfileProjectCommboard()
        {
            Module = new List<AioBoxProfileProjectModule>();
        }

        public string Name { get; set; }
        public string ModuleId { get; set; }
        public string PortName { get; set; }
        public string IPAddress { get; set; }
        public string InterfaceType { get; set; }
        public string Configs { get; set; }
        public List<AioBoxProfileProjectModule> Module { get; set; }
    }

    public class AioBoxProfileProjectModule
    {
        public AioBoxProfileProjectModule()
        {
            SubModule = new List<AioBoxProfileProjectSubModule>();
        }

        public string Configs { get; set; }
        public string ModuleId { get; set; }
        public string Name { get; set; }
        public List<AioBoxProfileProjectSubModule> SubModule { get; set; }
    }

    public class AioBoxProfileProjectSubModule
    {
        public string Configs { get; set; }
        public string ModuleId { get; set; }
        public string Name { get; set; }
    }
}
