/*
 * Maps input fields to output fields and keeps running aggregates for them. TMOutputs is an
 * ordered CollectionBase list of TMOutput entries. Each TMOutput names an input field (name,
 * index, function) and an output field, can be flagged constant, and may own a TMAggregate made by
 * CreateAggregate. The aggregate takes values one at a time through Update and shows its current
 * result through Text. Type 0 counts, 1 is min, 2 is max and 3 is sum. SubType 0 is int, 1 is
 * long, 2 is decimal and 3 is DateTime, which sum does not support.
 */
using System;
using System.Collections;

namespace NorreLix
{
	/// <summary>
	/// Summary description for TMOutput.
	/// </summary>
	public class TMOutputs : CollectionBase
	{

		public void Add(TMOutput Field)
		{
			List.Add(Field);
		}

		public void Remove(int index)
		{
			// Valid indexes run from 0 to Count-1. With Count 3, index 3 or -1 throws, with the
			// same "FPException" source as field errors.
			if (index > Count - 1 || index < 0)
			{
                ApplicationException t = new ApplicationException("Field error:Remove Index not valid!");
                t.Source="FPException";
                throw t;
			}
			else
			{
				List.RemoveAt(index);
			}
		}

		/// <summary>
		/// An out-of-range index throws ArgumentOutOfRangeException from the CollectionBase list
		/// rather than the custom error that Remove raises.
		/// </summary>
		public TMOutput Item(int Index)
		{
			return (TMOutput)List[Index];
		}
	}

	public class TMOutput
	{
        string strName="";
		string strText="";
		/// <summary>
		/// Index and INFieldInd read and write the same field, so setting one changes the other.
		/// </summary>
		public int Index 
		{
			get{return intInFieldInd;}
			set{intInFieldInd = value;}
		}
		
		public bool Constant 
		{
			get{return boolConstant;}
			set{boolConstant = value;}
		}
		
		public bool IsAggregate 
		{
			get{return bIsAggregate;}
			set{bIsAggregate = value;}
		}
		
		public TMAggregate Aggregate 
		{
			get{return agrLocal;}
			set{agrLocal = value;}
		}

		public string INFieldName 
		{
			get{return strName;}
			set{strName = value;}
		}
		
		public string OriginalFieldName 
		{
			get{return strOriginalFieldName;}
			set{strOriginalFieldName = value;}
		}

		public int INFieldInd 
		{
			get{return intInFieldInd;}
			set{intInFieldInd = value;}
		}

		public string INFieldFunction 
		{
			get{return strINFieldFunction;}
			set{strINFieldFunction = value;}
		}

		public string OutFieldName 
		{
			get{return strOutFieldName;}
			set{strOutFieldName = value;}
		}

		public int OutFieldInd 
		{
			get{return intOutFieldInd;}
			set{intOutFieldInd = value;}		
		}
        
		public string Text
		{
		get {return strText;}
	 	set {strText=value;}	
	 	}
		
		int intInFieldInd = 0;
		string strINFieldFunction = "";
		int intOutFieldInd = 0;
		string strOutFieldName = "";
		bool boolConstant = false;
		string strOriginalFieldName = "";
		bool bIsAggregate = false;
		TMAggregate agrLocal = null;
		
		/// <summary>
		/// Replaces any earlier aggregate, so totals gathered so far are lost.
		/// </summary>
		public void CreateAggregate(int Type, int SubType)
		{
			agrLocal = new TMAggregate(Type,SubType);
			bIsAggregate = true;
		}
	}
	
	public class TMAggregate
	{
		/// <summary>
		/// lngCount counts successful updates for every type. Min, max and sum use a count of 0 to
		/// tell that the next value is the first one. Each SubType uses only one of the value
		/// fields below.
		/// </summary>
		long lngCount = 0;
		long lngValue = 0;
		int intValue = 0;
		decimal decValue;
		DateTime dtValue;
		decimal decTemp;
		DateTime dtTemp;
		int intTemp = 0;
		long lngTemp = 0;
		
		/// <summary>
		/// The label is used only as the prefix of error messages from Update. A Type/SubType pair
		/// that the constructor does not match leaves it empty.
		/// </summary>
		string strType = "";
		int intType = -1;
		int intSubType = -1;
		
		public int Type {
	 		get{return intType;}
	 	}

		public string Text
		{
			get 
			{
				switch(intType) 
				{
					case 0://Count(...)
						return lngCount.ToString();
					case 1:						
						// With no values yet, min and max show "", while sum shows "0" and count
						// shows its 0.
						if(lngCount == 0)
							return "";
						switch(intSubType)
							{
								case 0:
									return intValue.ToString();
								case 1:
									return lngValue.ToString();
								case 2:
									return decValue.ToString();
								case 3:
									return dtValue.ToString();
							}
						break;
					case 2:						
						if(lngCount == 0)
							return "";
						switch(intSubType)
							{
								case 0:
									return intValue.ToString();
								case 1:
									return lngValue.ToString();
								case 2:
									return decValue.ToString();
								case 3:
									return dtValue.ToString();
							}
						break;
					case 3:						
						if(lngCount == 0)
							return "0";
						switch(intSubType)
						{
							case 0:
								return intValue.ToString();
							case 1:
								return lngValue.ToString();
							case 2:
								return decValue.ToString();
						}
						break;
				}
				// Reached when a Type or SubType has no case, e.g. a sum with SubType 3 always
				// shows "0".
				return "0";
			}
	 	}
	 	
		public TMAggregate(int Type, int SubType)
		{
			intType = Type;
			intSubType = SubType;
			switch(intType)
			{
				case 0:
					strType = "Count(...)";
					break;
				case 1:
					switch(intSubType)
					{
						case 0:
							strType = "MinI(nteger)";
							break;
						case 1:
							strType = "MinL(ong)";
							break;
						case 2:
							strType = "MinN(umeric)";
							break;
						case 3:
							strType = "MinD(ateTime)";
							break;
					}
					break;
				case 2:
					switch(intSubType)
					{
						case 0:
							strType = "MaxI(nteger)";
							break;
						case 1:
							strType = "MaxL(ong)";
							break;
						case 2:
							strType = "MaxN(umeric)";
							break;
						case 3:
							strType = "MaxD(ateTime)";
							break;
					}
					break;
				case 3:
					switch(intSubType)
					{
						case 0:
							strType = "SumI(nteger)";
							break;
						case 1:
							strType = "SumL(ong)";
							break;
						case 2:
							strType = "SumN(umeric)";
							break;
					}
					break;
			}
		
		}
		
		// INValue must be verified against proper type
		public void Update(string INValue)
		{
			// Numbers are parsed with NumberStyles.Number in the current culture, so signs, group
			// separators and a decimal point are accepted. For int and long a nonzero fraction
			// such as "12.5" throws, while "12.00" parses as 12.
			try
			{
				switch(intType) 
				{
					case 0://Count(...)
						// Count ignores the value entirely, so blank or non-numeric input still
						// counts.
						lngCount++;
						break;
					case 1:						
						switch(intSubType)
						{
							case 0:
								intTemp = int.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								// The first value seeds the minimum. For "5", "3" and "7" the
								// minimum goes 5, 3, 3 and Text shows "3".
								if(lngCount == 0)
									intValue = intTemp;
								else 
								{
									if(intTemp < intValue)
										intValue = intTemp;
								}
								break;
							case 1:
								lngTemp = long.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								if(lngCount == 0)
									lngValue = lngTemp;
								else 
								{
									if(lngTemp < lngValue)
										lngValue = lngTemp;
								}
								break;
							case 2:
								decTemp = decimal.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								if(lngCount == 0)
									decValue = decTemp;
								else 
								{
									if(decTemp < decValue)
										decValue = decTemp;
								}
								break;
							case 3:
								dtTemp = DateTime.Parse(INValue);
								if(lngCount == 0)
									dtValue = dtTemp;
								else 
								{
									if(dtTemp < dtValue)
										dtValue = dtTemp;
								}
								break;
						}
						// The counter rises only after a successful parse. A value that fails
						// jumps to the catch block and is not counted.
						lngCount++;
						break;
					case 2:						
						switch(intSubType)
						{
							case 0:
								intTemp = int.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								if(lngCount == 0)
									intValue = intTemp;
								else 
								{
									if(intTemp > intValue)
										intValue = intTemp;
								}
								break;
							case 1:
								lngTemp = long.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								if(lngCount == 0)
									lngValue = lngTemp;
								else 
								{
									if(lngTemp > lngValue)
										lngValue = lngTemp;
								}
								break;
							case 2:
								decTemp = decimal.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								if(lngCount == 0)
									decValue = decTemp;
								else 
								{
									if(decTemp > decValue)
										decValue = decTemp;
								}
								break;
							case 3:
								dtTemp = DateTime.Parse(INValue);
								if(lngCount == 0)
									dtValue = dtTemp;
								else 
								{
									if(dtTemp > dtValue)
										dtValue = dtTemp;
								}
								break;
						}
						lngCount++;
						break;
					case 3://Sum(...)
						switch(intSubType)
						{
							case 0:
								// Only sum treats a blank or whitespace value as 0. Min and max
								// throw on blank input.
								if(INValue.Trim()==string.Empty)
									intTemp=0;
								else
									intTemp = int.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								
								if(lngCount == 0)
									intValue = intTemp;
								else
									intValue = intValue + intTemp;
								break;
							case 1:
								if(INValue.Trim()==string.Empty)
									lngTemp=0;
								else
									lngTemp = long.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								if(lngCount == 0)
									lngValue = lngTemp;
								else
									lngValue = lngValue + lngTemp;
								break;
							case 2:
								if(INValue.Trim()==string.Empty)
									decTemp=0.0m;
								else
									decTemp = decimal.Parse(INValue,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.CurrentCulture);
								if(lngCount == 0)
									decValue = decTemp;
								else
									decValue = decValue + decTemp;
								break;
						}
						lngCount++;
						break;
				}
			}
			catch(Exception ex)
			{	
				// Every parse error is rethrown as an ApplicationException labelled with the
				// aggregate name, e.g. "MinI(nteger) field error: ...". The original exception is
				// not kept as an inner exception.
				ApplicationException tmEx = new ApplicationException(strType+" field error: "+ex.Message);
				tmEx.Source="FPException";
				throw tmEx;
			}
		}
	}
}
