using System;
using System.Data;
using System.Linq;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>Beam master data: the beam (BSSATZ, BSFARB, BHSATZ), its sub-beams (BASTKE) and their yarns (BASTGA).</summary>
    public class WarpMasterData : BaseFunction
    {
        public WarpMasterData()
        {
        }

        public WarpMasterData(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {
        }

        /// <summary>Adds the beam tables, empty, with their columns.</summary>
        public DataSet LoadTableStructure(DataSet dsTarget)
        {
            return this.AddTableStructures(dsTarget, "BSSATZ", "BSFARB", "BHSATZ", "BASTKE", "BASTGA");
        }

        /// <summary>
        /// Merges one beam (BSFKART, BSFKVAR, BSFKFARBE of the row) into the target: its BSSATZ and BHSATZ
        /// rows, its colour row BSFARB with the comments COMMENTS, the links to its sub-beams (BASTKE) and
        /// its own yarns (BASTGA). The sub-beams themselves are read by their own call.
        /// </summary>
        public DataSet BuildWarpMasterData(DataSet dsTarget, DataRow dwBSFARB)
        {
            try
            {
                object kart = dwBSFARB["BSFKART"].ToString();
                object kvar = dwBSFARB["BSFKVAR"].ToString();
                // The callers hand the colour decoded for display; it is stored encoded.
                object farbe = ConvertGB2312To8859P1(dwBSFARB["BSFKFARBE"].ToString());

                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BSSATZ", "BSKART", kart, "BSKVAR", kvar));
                DataTable dtBSFARB = this.ReadTable("BSFARB", "BSFKART", kart, "BSFKVAR", kvar, "BSFKFARBE", farbe);
                dtBSFARB.Columns.Add("COMMENTS", typeof(string));
                foreach (DataRow dr in dtBSFARB.Rows)
                {
                    dr["COMMENTS"] = GetCommentsFromTXTIND("BSF", dr["BSFKART"].ToString() + dr["BSFKVAR"] + dr["BSFKFARBE"]);
                }
                dsTarget = ImportDataTable(dsTarget, dtBSFARB);
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BHSATZ", "BHKART", kart, "BHKVAR", kvar));
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BASTKE", "BAKART", kart, "BAKVAR", kvar, "BAKFARBE", farbe));
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BASTGA", "BAGART", kart, "BAGVAR", kvar, "BAGFARBE", farbe));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>The beam's data as BuildWarpMasterData reads it, in a new set.</summary>
        public DataSet GetData(DataRow dwBSFARB)
        {
            return BuildWarpMasterData(new DataSet(), dwBSFARB);
        }

        /// <summary>
        /// Writes the beam (BSSATZ) of the BSFARB row's key as a beam of the type ("W" weaving, "S" section) with its
        /// ends and number of beams, its creator and dates those of the row, and gives it back as stored.
        /// </summary>
        public DataSet InsertBSSATZ(DataRow dwBSFARB, string type, int ends, int beams)
        {
            DataSet retVal = new DataSet();
            try
            {
                object[] beam = { "BSMANDANT", dwBSFARB["BSFMANDANT"].ToString(), "BSKART", dwBSFARB["BSFKART"].ToString(), "BSKVAR", dwBSFARB["BSFKVAR"].ToString() };
                this.InsertRow("BSSATZ", null, beam.Concat(new object[] { "BSUCTYP", type, "BSFDZ", ends, "BSANZ", beams,
                    "BSNEUB", dwBSFARB["BSFNEUB"], "BSNEUD", dwBSFARB["BSFNEUD"], "BSAENB", dwBSFARB["BSFAENB"], "BSAEND", dwBSFARB["BSFAEND"] }).ToArray());
                retVal.Merge(this.ReadTable("BSSATZ", beam));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>Writes the beam's size row (BSGROE), its measures left at 0, and gives it back as stored.</summary>
        public DataSet InsertBSGROE(DataRow dwBSFARB)
        {
            DataSet retVal = new DataSet();
            try
            {
                object[] beam = { "BSGMANDANT", dwBSFARB["BSFMANDANT"].ToString(), "BSGKART", dwBSFARB["BSFKART"].ToString(), "BSGKVAR", dwBSFARB["BSFKVAR"].ToString() };
                this.InsertRow("BSGROE", null, beam);
                retVal.Merge(this.ReadTable("BSGROE", beam));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Writes the beam's header row (BHSATZ) at the position, of the type, in the plant and department of the dispo
        /// row (WERK, ABT), made by this user, and gives it back as stored.
        /// </summary>
        public DataSet InsertBHSATZ(DataRow dwDispo, DataRow dwBSSATZ, string pos, string type)
        {
            DataSet retVal = new DataSet();
            try
            {
                object[] header = { "BHMANDANT", dwBSSATZ["BSMANDANT"].ToString(), "BHKART", dwBSSATZ["BSKART"].ToString(),
                    "BHKVAR", dwBSSATZ["BSKVAR"].ToString(), "BHPOS", pos };
                this.InsertRow("BHSATZ", null, header.Concat(new object[] { "BHTYP", type, "BHWERK", dwDispo["WERK"], "BHABT", dwDispo["ABT"],
                    "BHNEUBEN", UserID, "BHAENDBEN", UserID }).ToArray());
                retVal.Merge(this.ReadTable("BHSATZ", header));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>Writes the beam's colour row (BSFARB) for the header's beam, made by this user today, and gives it back as stored.</summary>
        public DataSet InsertBSFARB(DataRow dwBHSATZ, string colour)
        {
            DataSet retVal = new DataSet();
            try
            {
                object[] beam = { "BSFMANDANT", dwBHSATZ["BHMANDANT"].ToString(), "BSFKART", dwBHSATZ["BHKART"].ToString(),
                    "BSFKVAR", dwBHSATZ["BHKVAR"].ToString(), "BSFKFARBE", colour };
                decimal today = Convert.ToDecimal(DateTime.Now.ToString("yyyyMMdd"));
                this.InsertRow("BSFARB", null, beam.Concat(new object[] { "BSFNEUB", UserID, "BSFNEUD", today, "BSFAENB", UserID, "BSFAEND", today }).ToArray());
                retVal.Merge(this.ReadTable("BSFARB", beam));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>Links the child beam to the parent beam (both BSFARB rows) at the index, laid once, and gives the link back as stored.</summary>
        public DataSet InsertBASTKE(DataRow dwParent, DataRow dwChild, int index)
        {
            DataSet retVal = new DataSet();
            try
            {
                object[] link = { "BAKMANDANT", dwParent["BSFMANDANT"].ToString(), "BAKART", dwParent["BSFKART"].ToString(),
                    "BAKVAR", dwParent["BSFKVAR"].ToString(), "BAKFARBE", dwParent["BSFKFARBE"].ToString(), "BAKPOS", (decimal)index };
                this.InsertRow("BASTKE", null, link.Concat(new object[] { "BAKKART", dwChild["BSFKART"], "BAKKVAR", dwChild["BSFKVAR"],
                    "BAKKFARBE", dwChild["BSFKFARBE"], "BAKANZ", 1m }).ToArray());
                retVal.Merge(this.ReadTable("BASTKE", link));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>Stores the beam row's ends, beam count, pattern and factor with the given type, changed by this user today, and gives it back.</summary>
        public DataSet UpdateBSSATZ(DataRow dwBSSATZ, string type)
        {
            DataSet retVal = new DataSet();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "UPDATE BSSATZ SET BSUCTYP=:BSUCTYP, BSFDZ=:BSFDZ, BSANZ=:BSANZ, BSSRFNR=:BSSRFNR, BSFAKTOR=:BSFAKTOR, "
                    + "BSAENB=:BSAENB, BSAEND=:BSAEND WHERE BSMANDANT=:BSMANDANT AND BSKART=:BSKART AND BSKVAR=:BSKVAR";
                orlReadCommand.Parameters.Add("BSUCTYP", OracleType.NVarChar).Value = type;
                orlReadCommand.Parameters.Add("BSFDZ", OracleType.Number).Value = dwBSSATZ["BSFDZ"];
                orlReadCommand.Parameters.Add("BSANZ", OracleType.Number).Value = dwBSSATZ["BSANZ"];
                orlReadCommand.Parameters.Add("BSSRFNR", OracleType.NVarChar).Value = dwBSSATZ["BSSRFNR"];
                orlReadCommand.Parameters.Add("BSFAKTOR", OracleType.Number).Value = dwBSSATZ["BSFAKTOR"];
                orlReadCommand.Parameters.Add("BSAENB", OracleType.NVarChar).Value = UserID;
                orlReadCommand.Parameters.Add("BSAEND", OracleType.Number).Value = Convert.ToDecimal(DateTime.Now.ToString("yyyyMMdd"));
                orlReadCommand.Parameters.Add("BSMANDANT", OracleType.NVarChar).Value = dwBSSATZ["BSMANDANT"];
                orlReadCommand.Parameters.Add("BSKART", OracleType.NVarChar).Value = dwBSSATZ["BSKART"];
                orlReadCommand.Parameters.Add("BSKVAR", OracleType.NVarChar).Value = dwBSSATZ["BSKVAR"];
                Connect2Proxy(orlReadCommand);
                retVal.Merge(this.ReadTable("BSSATZ", "BSMANDANT", dwBSSATZ["BSMANDANT"].ToString(), "BSKART", dwBSSATZ["BSKART"].ToString(),
                    "BSKVAR", dwBSSATZ["BSKVAR"].ToString()));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        public DataSet InsertBASTGA(DataRow dwBASTGA)
        {
            DataSet retVal = new DataSet();
            try
            {
                this.InsertRow("BASTGA", dwBASTGA);
                retVal.Merge(this.ReadTable("BASTGA", "BAGMANDANT", dwBASTGA["BAGMANDANT"].ToString(), "BAGART", dwBASTGA["BAGART"].ToString(),
                    "BAGVAR", dwBASTGA["BAGVAR"].ToString(), "BAGFARBE", dwBASTGA["BAGFARBE"].ToString(), "BAGPOS", dwBASTGA["BAGPOS"]));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }
    }
}
