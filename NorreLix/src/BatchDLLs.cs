/*
 * Keeps a list of plug-in assemblies, each loaded from a DLL path with one reflected Execute
 * method, and calls that method by the DLL's name. A batch file must be set through BatchFile
 * before LoadSingle runs, because the batch's last write time is the cut-off: a DLL created
 * earlier than that is refused. IntegrityCheck later reports that a restart is needed when the
 * batch has been written after any loaded DLL was created. Lookups compare the stored name exactly
 * and use the first match.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

using System.Data.SqlClient;


namespace NorreLix
{
	public class BatchDLLs
	{
		private string strBatchName="";
		/// <summary>
		/// Holds the batch's last write time once BatchFile names an existing file; until then it
		/// is the moment this object was built.
		/// </summary>
		private DateTime dtBatchModified=DateTime.Now;

		public string  BatchFile
		{
			
			set
			{
				this.strBatchName=value;

				System.IO.FileInfo fifo= new System.IO.FileInfo(strBatchName);
				// A path that does not exist clears the name, which makes LoadSingle refuse to
				// load. The previous modification time is left as it was.
				if(fifo.Exists) 
				{
					this.dtBatchModified=fifo.LastWriteTime;				
				}
				else
				{
					this.strBatchName="";
				}
				
				 
				
			}
			get
			{
				return(this.strBatchName);
			}
		}

		/// <summary>
		/// Add and LoadSingle append without checking for an existing name, so a duplicate stays in
		/// the list but only the first entry is ever found by a lookup.
		/// </summary>
		public List<DLLComponent> LoadedDDLs = new List<DLLComponent>();
		public string DLLCodePath="";
		
		public string WorkspaceName="";
		public  bool MustRestart=false;



		public string LoadAll()
		{
		

			return("OK");

		}


		/// <summary>
		/// Returns the stored parameter count of the first component with exactly this name, or 50
		/// when none matches.
		/// </summary>
		public int NoParameters(string DLLName)
		{
		foreach (DLLComponent e in this.LoadedDDLs)
			{

				if (e.Name== DLLName)
				{
					return(e.ParameterLength);
				}
				
			}

		return(50);
		
		}

		public void LoadSingle(string DLLName, int NoParameters)
		{
		try
		{
			
			if (this.strBatchName=="") 
			{
				ApplicationException ee= new ApplicationException("Load DLL failed. Batch not specified.");
				ee.Source="BatchDLL";
				throw(ee);
			}

			DLLComponent WFtempComponent= new DLLComponent();

			System.IO.FileInfo fifo=new FileInfo(DLLName);

			// The DLL must be created no earlier than the batch's last write. For example, a batch
			// written at 10:05 and a DLL created at 10:00 is rejected.
			if (fifo.CreationTime< this.dtBatchModified)
			{
			ApplicationException ee= new ApplicationException("DLL " + DLLName + " was created before last batch modification. Restart Transformation Services.");
			ee.Source="BatchDLL";
			throw(ee);
			}
			WFtempComponent.Name=DLLName;
			WFtempComponent.ParameterLength=NoParameters;
			WFtempComponent.Created=fifo.CreationTime;
			WFtempComponent.WFassem= System.Reflection.Assembly.LoadFrom(DLLName);
			
			// A file whose name ends with FnCore.dll supplies the function class, and any other
			// DLL must contain the where class. Either way, the Execute method found here is what
			// ExecuteFunction and ExecuteWhereClause invoke on the created instance.
			if (DLLName.EndsWith("FnCore.dll"))
			{
			WFtempComponent.WFo=WFtempComponent.WFassem.CreateInstance("TMQLFunctionClassLibrary.Functions", false, BindingFlags.ExactBinding, null, null, null, null);
			WFtempComponent.WFClauseMethod=WFtempComponent.WFassem.GetType("TMQLFunctionClassLibrary.Functions").GetMethod("Execute");
			}
			else
			{
			WFtempComponent.WFo=WFtempComponent.WFassem.CreateInstance("TMQLWhereClassLibrary.Where", false, BindingFlags.ExactBinding, null, null, null, null);
			WFtempComponent.WFClauseMethod=WFtempComponent.WFassem.GetType("TMQLWhereClassLibrary.Where").GetMethod("Execute");
			}
			this.LoadedDDLs.Add(WFtempComponent);


		}
		catch (Exception eOut)
		{
			// Every failure inside the try, including the batch check above, is wrapped again
			// here. Callers see one ApplicationException with Source BatchDLL, whose message
			// carries the inner message after the DLL name.
			ApplicationException eout= new ApplicationException("Load DLL " + DLLName + " failed. " + eOut.Message);
			eout.Source="BatchDLL";
			throw(eout);
		}
		}


		/// <summary>
		/// Finds the first component named FunctionName and invokes its Execute on the stored
		/// instance, passing param as the argument list. The not-found exception is caught by this
		/// method's own handler and wrapped a second time.
		/// </summary>
		public object ExecuteFunction(string FunctionName, Object [] param)
		{
			
			try
			{
			foreach (DLLComponent e in this.LoadedDDLs)
			{

				if (e.Name== FunctionName)
				{
					return(e.WFClauseMethod.Invoke(e.WFo, param));
				}
				
			}

			ApplicationException WFtempException= new ApplicationException("Execute function " + FunctionName + " failed. Function not found" );
			WFtempException.Source="BatchDLL";
			throw(WFtempException);
			}
			catch(Exception eOut)
			{
			ApplicationException eRet= new ApplicationException("Execute function " + FunctionName + " failed. " + eOut.Message);
			eRet.Source="BatchDLL";
			throw(eRet);
			}

		}

		/// <summary>
		/// Uses the same lookup and invocation as ExecuteFunction; only the message text differs,
		/// so any loaded component can be reached by name here.
		/// </summary>
		public object ExecuteWhereClause(string WhereClauseName, Object [] param)
		{
			try
			{

			foreach (DLLComponent e in this.LoadedDDLs)
			{

				if (e.Name== WhereClauseName)
				{
					return(e.WFClauseMethod.Invoke(e.WFo, param));
				}
				
			}

			ApplicationException WFtempException= new ApplicationException("Execute Where Clause " + WhereClauseName + " failed. Where Clause not found");
			WFtempException.Source="BatchDLL";
			throw(WFtempException);
			}
			catch(Exception eOut)
			{
			ApplicationException eRet= new ApplicationException("Execute Where Clause  " + WhereClauseName + " failed. " + eOut.Message);
			eRet.Source="BatchDLL";
			throw(eRet);
			}

		}

		public void Add(DLLComponent NewComponent)
		{

		this.LoadedDDLs.Add(NewComponent);
		
			
		}

		
		public bool Exists(string Name)
		{
			foreach (DLLComponent e in this.LoadedDDLs)
				if (e.Name ==Name) return(true);
			return(false);
		}

		/// <summary>
		/// Points BatchFile at INBatch first, so a missing batch also clears the stored name before
		/// the message is returned. With no components loaded the result is always OK.
		/// </summary>
		public string IntegrityCheck(string INBatch)
		{
		this.BatchFile=INBatch;
		if (File.Exists(INBatch)==false) return("Batch " + INBatch + " does not exist");
		FileInfo fif= new FileInfo(INBatch);
		if (this.LoadedDDLs.Count>0)
		{
		foreach (DLLComponent e in this.LoadedDDLs)
		if (e.Created<fif.LastWriteTime) return("Batch was changed. Restart the TextMaster TS for changes to take effect.");
		}
		return("OK");
		}


	}
	
    public class DLLComponent
	{
		public object WFo;
		public string Name ="";
		public DateTime Created= DateTime.Now;
		public MethodInfo WFClauseMethod;
		public int ParameterLength=0;
		public Assembly WFassem;
		
		
		
	}
	

	
}
