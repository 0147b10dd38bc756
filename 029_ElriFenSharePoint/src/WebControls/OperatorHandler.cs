using System;
using System.Web.UI;
using System.Collections.Generic;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.SharePoint.WebControls
{
	/// <summary>
	/// A handler class that knows all the available operators in Expressions
	/// </summary>
	internal class OperatorHandler
	{
		/// <summary>
		/// Get a collection of all operators in PickerItem format
		/// </summary>
		/// <returns>List of picker items</returns>
		internal static List<PickerItem> GetOperators()
		{
			List<PickerItem> operators = new List<PickerItem>();

			// Items follow enum value order. Each enum value yields one entry, even if two values
			// share an operator string.
			foreach (int enumKey in Enum.GetValues(typeof(ExpressionOperator)))
			{
				string operatorString = OperatorNode.GetOperator((ExpressionOperator)enumKey);

				//Avoid operators can't be regnized by server.
				switch (operatorString)
				{
					// Bitwise, shift and complement operators are left out of the picker. Any new
					// operator string that needs the same treatment must be added here.
					case "&":
					case "|":
					case "^":
					case "<<":
					case ">>":
					case "~":
						continue;
				}

				PickerItem item = new PickerItem();
				item.Text = OperatorNode.GetOperatorText((ExpressionOperator)enumKey);
				item.Value = operatorString;
				
				operators.Add(item);
			}

			return operators;
		}
	}
}
