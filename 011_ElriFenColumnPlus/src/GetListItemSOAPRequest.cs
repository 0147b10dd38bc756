/*
 * Carries the list GUID and view field names parsed from a request body.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.ColumnPlus
{
  internal class GetListItemSOAPRequest
  {
    internal Guid listID;

    internal List<string> viewFields;
  }
}
