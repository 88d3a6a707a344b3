using System;
using System.Collections.Generic;

namespace NorreLix
{
	/// <summary>
	/// The parse result of one TMQL statement. Into stays null until a statement sets it.
	/// </summary>
	public class TMCommand
	{
		public string Text="";
		public string Command="";
		public string CommandPlus="";
		public bool IsOK=false;
		public string Errors="";
		public List<TMStructuredError> ErrorsStructures=null;
		public List<TMSimpleComponent> AllLiterals=new List<TMSimpleComponent>();
		public List<TMSimpleComponent> AllFunctionsAndProperties=new List<TMSimpleComponent>();
		public List<TMSimpleComponent> AllLogicalGroups=new List<TMSimpleComponent>();
		public List<TMWhereClauseComponent> WhereClauseComponents=new List<TMWhereClauseComponent>();
		public string Parameters="";
		public int ParametersInd=0;
		public string From="";
		public int FromInd=0;
		public string Into=null;
		public int IntoInd=0;
		public string Set="";
		public int SetInd=0;
		public string Where="";
		public int WhereInd=0;
		public string GroupBy="";
		public int GroupByInd=0;
		public string SortBy="";
		public int SortByInd=0;
		public string Value="";
		public int ValueInd=0;
		public int TotalLines=0;
		public int FromLine=0;
		public bool IsExtended=false;
		public bool IsAggregate=false;
		public bool IsVariableDefinition=false;
		public bool InMemoryExists=false;
		public string InMemoryCommand="";
		public bool FunctionExists=false;
		public string FunctionC="";
		public bool WhereExists=false;
		public string WhereClauseC="";
		public string FunctionDLLName="";
		public string WhereClauseDLLName="";
		public TMSplitFile TMFSplit=null;
		public TMJoinFile TMFJoin=null;
		public TMInsertDelimiter TMInsertLF=null;

		/// <summary>
		/// Appends a structured error; a Type 0 entry is an error and makes the command not OK.
		/// </summary>
		public void AddStructuredError(int Type, string Source, string Segment, int From, int FIndex, string ErrorCode, string ErrorMessage)
		{
			TMStructuredError se = new TMStructuredError();
			se.Type = Type;
			se.Source = Source;
			se.Segment = Segment;
			se.From = From;
			se.FIndex = FIndex;
			se.ErrorCode = ErrorCode;
			se.ErrorMessage = ErrorMessage;
			if (ErrorsStructures == null) ErrorsStructures = new List<TMStructuredError>();
			ErrorsStructures.Add(se);
			if (Type == 0) IsOK = false;
		}
	}

	/// <summary>
	/// One parse, compile or execute error of a statement; Type 0 is an error.
	/// </summary>
	public class TMStructuredError
	{
		public int Type=0;
		public string Source="";
		public string Segment="";
		public int From=-1;
		public int FIndex=-1;
		public string ErrorCode="";
		public string ErrorMessage="";
	}

	/// <summary>
	/// A span of the statement text: a literal or comment, a member chain or a bracket group.
	/// </summary>
	public class TMSimpleComponent
	{
		public int From=0;
		public int To=0;
		public int Length=0;
		public int Level=0;
		public int Type=0;
		public string Text="";
		public string TextAll="";
		public bool IsOK=false;
	}
}
