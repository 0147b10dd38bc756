/*
 * Result detail payload of key-value properties, row objects, column definitions and message
 * strings, held as public fields that stay null until set.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.OperationLogModule
{
	public class ResultDetailWrapper
    {
        public List<KeyValuePair<string, string>> Propertys;
        public List<object> Items;
        public List<ResultDetailStructure> Structure;
        public List<string> Messages;
    }
}
