/*
 * Holds the editable data of one case referral as plain get/set properties over private fields,
 * each field starting with a sample value. The System.ComponentModel attributes on the properties
 * are metadata only: a designer surface such as a PropertyGrid reads Category to group them under
 * Core, Other and Dates, Description for the help text shown beside the selected property, and
 * ReadOnly(false) to let the user edit it. No property validates, trims or converts its input, so
 * any string, including null or empty, is stored as given and returned unchanged by the getter.
 */
using System ;
using System.ComponentModel ;  

namespace QuaraTia
{
    /// <summary>
    /// A new instance is built by the implicit parameterless constructor, which runs the field
    /// initializers below, so every instance starts out holding the same sample referral rather
    /// than blank values.
    /// </summary>
    public class CaseReferralProperty
    {
        #region Properties

        /// <summary>
        /// Convert.ToDateTime parses these literals with the current culture; in each of them the
        /// day equals the month (04/04, 05/05, 10/10, 11/11), so the resulting date is the same
        /// whether that culture reads the month or the day first.
        /// </summary>
        private DateTime  dtCOD     = Convert.ToDateTime("04/04/2010") ;
        private DateTime  dtDOD     = Convert.ToDateTime("05/05/2010") ;
        private DateTime  dtDOB     = Convert.ToDateTime("04/04/1959") ;
        private DateTime  dtFCD     = Convert.ToDateTime("10/10/2010") ; 
        private DateTime  dtMBD     = Convert.ToDateTime("11/11/2010") ;

        /// <summary>
        /// Amounts, scores and choice values are all kept as text, for example strReserves keeps
        /// its thousands separators and strCA1 and strCA2 hold digits as strings, so code needing
        /// numbers must parse them itself.
        /// </summary>
        private string  strHandling       = "Standard" ; 
        private string  strControlNo      = "9956789" ;
        private string  strPolicyNo       = "123-567" ;
        private string  strSubType        = "RCM" ;
        /// <summary>
        /// The only field that starts empty, so a new instance shows a blank Designate.
        /// </summary>
        private string  strDesignate      = "" ;
        private string  strMessage        = "Requested ...." ;
        private string  strPMCode         = "Urgent" ;
        private string  strFA             = "Refund" ;
        private string  strPrimary        = "Primary diagnosis ..." ;
        private string  strSecondary      = "Secondary diagnosis ..." ;
        private string  strOcc            = "Occupation  ...."  ;
        private string  strHandlingRequest= "Requested Mandarine speaking" ;
        private string  strCA1            = "3" ;
        private string  strCA2            = "7" ;
        private string  strReserves       = "1,000,000.00" ;
        private string  strClaimStatus    = "Accepted" ;
        private string  strClaimType      = "LTD" ;
 

        #endregion 

        #region  Read/Write Properties  
        /// <summary>
        /// The setter accepts any string; the two-item choice named in the description is not
        /// enforced here. A PropertyGrid draws a value in bold when it differs from the
        /// DefaultValue and its Reset command sets the property back to that value, here an empty
        /// string.
        /// </summary>
        [Category("Core")]
        [ReadOnly(false)]
        [DefaultValue("")]
        [Description("List with two selection (Standard or Rush)")]
        public string Handling
        {
            get
            {
                return  strHandling ;
            }
            set
            {
                strHandling = value ;
            }
        }

        [ReadOnly(false)]
        [DefaultValue("")]
        [Category("Other")]
        [Description("Claim number (if applicable)")]
        public string ControlNo
        {
            get
            {
                return  strControlNo ;
            }
            set
            {
                strControlNo = value ;
            }
        }
        
        [ReadOnly(false)]
        [DefaultValue("")]
        [Category("Other")]
        [Description("Policy number (if applicable)")]
        public string PolicyNo
        {
            get
            {
                return  strPolicyNo ;
            }
            set
            {
                strPolicyNo = value ;
            }
        }
        
        [ReadOnly(false)]
        [DefaultValue("")]
        [Category("Core")]
        [Description("Referral subtype– RCM (for regular) or HMC if a transfer file from Sun or Other")]
        public string SubType
        {
            get
            {
                return  strSubType ;
            }
            set
            {
                strSubType = value ;
            }
        }

        /// <summary>
        /// Attribute order on a property makes no difference; the grid looks each attribute up by
        /// its type.
        /// </summary>
        [Category("Other")]
        [ReadOnly(false)]
        [Description("Name of the designate for “Enriched” (already were in process but could not be closed after extended period of time, problem with HMS ….) or empty")]
        [DefaultValue("")]
        public string Designate
        {
            get
            {
                return  strDesignate ;
            }
            set
            {
                strDesignate = value ;
            }
        }
        
        /// <summary>
        /// No length limit is applied, matching the free-form text the description allows.
        /// </summary>
        [DefaultValue("")]
        [ReadOnly(false)]
        [Description("Referral Request message – Free form text – unspecified length")]
        [Category("Other")]
        public string Message
        {
            get
            {
                return  strMessage ;
            }
            set
            {
                strMessage =  value ;
            }
        }

        [ReadOnly(false)]
        [DefaultValue("Urgent/Opportunity/Extended Duration/Permanent/”Blank”) Field = Portfolio Management Code")]
        [Category("Other")]
        [Description("Referral Request message – Free form text – unspecified length")]
        public string PMCode
        {
            get
            {
                return  strPMCode ;
            }
            set
            {
                strPMCode = value ;
            }
        }
        
        [DefaultValue("")]
        [Category("Other")]
        [ReadOnly(false)]
        [Description("Refund/Non-Refund/ Ref/Non Ref/ASO/”Blank”")]
        public string  FA
        {
            get
            {
                return  strFA ;
            }
            set
            {
                strFA = value ;
            }
        }


        [ReadOnly(false)]
        [DefaultValue("Primary diagnosis ")]
        [Category("Core")]
        [Description("")]
        public string Primary
        {
            get
            {
                return  strPrimary; 
            }
            set
            {
                strPrimary = value ;
            }
        }

        [ReadOnly(false)]
        [DefaultValue("")]
        [Category("Core")]
        [Description("Secondary diagnosis")]
        public string Secondary
        {
            get
            {
                return  strSecondary ;
            }
            set
            {
                strSecondary = value; 
            }
        }


        [ReadOnly(false)]
        [Description("Occupation of the client")]
        [Category("Core")]
        [DefaultValue("")]
        public string Occupation
        {
            get
            {
                return  strOcc ;
            }
            set
            {
                strOcc = value; 
            }
        }

        /// <summary>
        /// Backed by strHandlingRequest, not by strHandling, so changing SpecialHandling leaves
        /// Handling untouched and the other way round.
        /// </summary>
        [ReadOnly(false)]
        [DefaultValue("")]
        [Category("Core")]
        [Description("This filed is used for any special notes ")]
        public string SpecialHandling
        {
            get
            {
                return  strHandlingRequest ;
            }
            set
            {
                strHandlingRequest  = value ;
            }
        }

        [ReadOnly(false)]
        [Description("CA Score 1")]
        [DefaultValue("")]
        [Category("Other")]
        public string CA_Score_1
        {
            get
            {
                return  strCA1 ;
            }
            set
            {
                strCA1 = value ;
            }
        }

        [ReadOnly(false)]
        [DefaultValue("")]
        [Description("CA Score 2")]
        [Category("Other")]
        public string CA_Score_2
        {
            get
            {
                return  strCA2 ;
            }
            set
            {
                strCA2 = value; 
            }
        }

        /// <summary>
        /// Holds the amount as formatted text such as "1,000,000.00"; nothing here checks that it
        /// is a number.
        /// </summary>
        [ReadOnly(false)]
        [DefaultValue("")]
        [Category("Other")]
        [Description("Reserves put aside by insurer ($ amount)")]
        public string Reserves
        {
            get
            {
                return  strReserves ;
            }
            set
            {
                strReserves = value; 
            }
        }
        
        
        [DefaultValue("")]
        [ReadOnly(false)]
        [Category("Other")]
        [Description("List with following choices (Accepted / Pending / Closed)")]
        public string ClaimStatus
        {
            get
            {
                return  strClaimStatus ;
            }
            set
            {
                strClaimStatus = value; 
            }
        }
        
        [ReadOnly(false)]
        [DefaultValue("")]
        [Category("Core")]
        [Description("List with following choices  (LTD,STD or ECI)")]
        public string ClaimType
        {
            get
            {
                return  strClaimType ;
            }
            set
            {
                strClaimType = value; 
            }
        }

        /// <summary>
        /// The date properties are DateTime values, a value type, so they can never be null;
        /// assigning one replaces the stored date outright.
        /// </summary>
        [Category("Dates")]
        [DefaultValue("")]
        [Description("Change of Definition")]
        [ReadOnly(false)]
        public DateTime COD
        {
            get
            {
                return  dtCOD ;
            }
            set
            {
                dtCOD = value; 
            }
        }
        [ReadOnly(false)]
        [Description("Date of Disability")]
        [DefaultValue("")]
        [Category("Dates")]
        public DateTime DOD
        {
            get
            {
                return  dtDOD ;
            }
            set
            {
                dtDOD = value; 
            }
        }
        
        [DefaultValue("")]
        [Category("Dates")]
        [ReadOnly(false)]
        [Description("Date of Birth")]
        public DateTime DOB
        {
            get
            {
                return  dtDOB ;
            }
            set
            {
                dtDOB = value; 
            }
        }
        [DefaultValue("")]
        [Description("Forecast Closure Date")]
        [Category("Dates")]
        [ReadOnly(false)]
        public DateTime FCD
        {
            get
            {
                return  dtFCD ;
            }
            set
            {
                dtFCD = value; 
            }
        }
        /// <summary>
        /// Backed by dtMBD, the field whose name differs most from its property.
        /// </summary>
        [Category("Dates")]
        [ReadOnly(false)]
        [Description("Max Benefit Date")]
        [DefaultValue("")]
        public DateTime MaxBenefitDate
        {
            get
            {
                return  dtMBD ;
            }
            set
            {
                dtMBD = value; 
            }
        }

        #endregion
    }
}
