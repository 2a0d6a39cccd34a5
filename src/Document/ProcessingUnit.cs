namespace galnerix.Document;

/// <summary>
///   Processing unit type, used at Document creation;
/// </summary>
public enum ProcessingUnit
{
    /// <summary>
    ///   Generic processing unit for CPU;
    /// </summary>
    Cpu = 0,

    /// <summary>
    ///   Generic processing unit for GPU;
    /// </summary>
    Gpu = 1,

    /// <summary>
    ///   OpenCL processing unit, only on supporting device;
    /// </summary>
    Opencl = 2,

    /// <summary>
    ///   NVIDIA Cuda processing unit, only on supporting device;
    /// </summary>
    Cuda = 3,

    /// <summary>
    ///   Metal processing unit, only on supporting device;
    /// </summary>
    Metal = 4,

    /// <summary>
    ///   Vulkan processing unit, only on supporting device;
    /// </summary>
    Vulkan = 5
}
