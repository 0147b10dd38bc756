/*
 * Pairs a filter Operator with the values it compares against.
 */
using System.Collections.Generic;

namespace ElriFen.ListManagement.AdvancedFilter.Model
{
	public class Operand
	{
		public ElriFen.ListManagement.AdvancedFilter.Model.Operator Operator { get; set; }

		public List<string> Values { get; set; }
	}
}
