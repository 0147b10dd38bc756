using System;


namespace ElriFen.SharePoint.ResourceKeys
{
	/// <summary>
	/// Message texts for expression errors, read from the ExpressionRes resource in the current UI
	/// culture. Every property asks for the reader again on each access.
	/// </summary>
	internal class ExpressionRes
	{
		static readonly string resourceFileName = "ExpressionRes";

		private static SPBResourceReader Reader
		{
			get
			{
				return InternalResourceManager.Manager.GetResourceReader( resourceFileName );
			}
		}

		#region Properties

		public static string BoolTypeError
		{
			get
			{
				return Reader.GetText ( "BoolTypeError" );
			}
		}
		
		public static string ExpressionError
		{
			get
			{
				return Reader.GetText ( "ExpressionError" );
			}
		}
		
		/// <summary>
		/// NoField
		/// </summary>
		public static string FieldNoteFoundException
		{
			get
			{
				// The key string must match the resource entry exactly, including this spelling.
				return Reader.GetText ( "FieldNoteFoundException" );
			}
		}
		
		/// <summary>
		/// Expected other field
		/// </summary>
		public static string MoreNodeException
		{
			get
			{
				return Reader.GetText ( "MoreNodeException" );
			}
		}
		
		/// <summary>
		/// Exception: Need field or value
		/// </summary>
		public static string NeedNodeException
		{
			get
			{
				return Reader.GetText ( "NeedNodeException" );
			}
		}
		
		/// <summary>
		/// Parameter amount incorrect
		/// </summary>
		public static string ParameterCountException
		{
			get
			{
				return Reader.GetText ( "ParameterCountException" );
			}
		}
		
		/// <summary>
		/// Paramter cannot be empty
		/// </summary>
		public static string ParameterEmptyException
		{
			get
			{
				return Reader.GetText ( "ParameterEmptyException" );
			}
		}
		
		/// <summary>
		/// Parameter type mismatch
		/// </summary>
		public static string ParameterTypeNotMatchException
		{
			get
			{
				return Reader.GetText ( "ParameterTypeNotMatchException" );
			}
		}
		
		/// <summary>
		/// Expected more symbol
		/// </summary>
		public static string SymbolNotMatchException
		{
			get
			{
				return Reader.GetText ( "SymbolNotMatchException" );
			}
		}
		
		/// <summary>
		/// Test Done
		/// </summary>
		public static string TestSuccessfully
		{
			get
			{
				return Reader.GetText ( "TestSuccessfully" );
			}
		}
		
		/// <summary>
		/// A excepted need or symbol
		/// </summary>
		public static string TypeNotMatchException
		{
			get
			{
				return Reader.GetText ( "TypeNotMatchException" );
			}
		}

		public static string UnknownSymbolException
		{
			get
			{
				return Reader.GetText ( "UnknownSymbolException" );
			}
		}

		#endregion
	}
}
