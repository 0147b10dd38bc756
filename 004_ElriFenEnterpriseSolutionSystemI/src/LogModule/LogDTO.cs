/*
 * One log record: the type and method involved, the exception as text, and when it was created.
 */
using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.LogModule
{
    public class LogDTO
    {
        public string Type { get; set; }
        public string Method { get; set; }
        public string Exception { get; set; }
        public DateTime Created { get; set; }
    }
}
