namespace WellaNor.Vrm.Agent.HyperV
{
    /// <summary>
    /// Makes the files inside a hard-disk image reachable on the host.
    /// </summary>
    public interface IHardDiskImageFileService
    {
        /// <summary>
        /// Mounts the image and returns the drive its volume got, e.g. "E:".
        /// </summary>
        string Mount(string hardDiskImagePath);

        void Unmount(string hardDiskImagePath);
    }
}
