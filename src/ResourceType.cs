/*
 * Three int-backed enums name the scope, type and display type of a network resource, and each
 * member is pinned to an explicit numeric value.
 */
namespace Octopus
{
    /*
        resource scope (for open enum) 
    */
    public enum ResourceScope : int
    {
        Connected = 0x00000001,
        GlobalNetwork = 0x00000002,
        Remembered = 0x00000003,
        Recent = 0x00000004,
        Context = 0x00000005
    }

    /*
        resource type (for open enum) 
    */
    public enum ResourceType : int
    {
        Any = 0x00000000,
        Disk = 0x00000001,
        Print = 0x00000002,
        /// <summary>
        /// The values are not contiguous: Reserved is 8, so casting any of 3 through 7 to
        /// ResourceType gives an unnamed value.
        /// </summary>
        Reserved = 0x00000008,
    }

    /*
        resource displaytype (for open enum) 
    */
    public enum ResourceDisplaytype : int
    {
        Generic = 0x00000000,
        Domain = 0x00000001,
        Server = 0x00000002,
        Share = 0x00000003,
        File = 0x00000004,
        Group = 0x00000005,
        Network = 0x00000006,
        Root = 0x00000007,
        Shareadmin = 0x00000008,
        Directory = 0x00000009,
        Tree = 0x0000000a,
        Ndscontainer = 0x0000000b
    }
}
