using System;

namespace ElriFen.ListTransfer.Progress
{
    /// <summary>
    /// Progress Manager
    /// for tracking progress of sync
    /// </summary>
    internal interface IProgress
    {
        /// <summary>
        /// Determine if the progress exists
        /// </summary>
        /// <param name="id">The job Id</param>
        /// <returns></returns>
        bool Contains(Guid id);
        /// <summary>
        /// Get the progress object
        /// </summary>
        /// <param name="id">The job id</param>
        /// <returns></returns>
        ProgressData Get(Guid id);
        /// <summary>
        /// New the progress object
        /// </summary>
        /// <param name="id">The job id</param>
        /// <returns></returns>
        ProgressData New(Guid id);
        /// <summary>
        /// Delete the progress object
        /// </summary>
        /// <param name="id">The job id</param>
        /// <returns></returns>
        ProgressData Delete(Guid id);
    }
}
