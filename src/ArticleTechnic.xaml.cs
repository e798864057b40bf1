/*
 * Code-behind for a WPF report window that lets a user log in, search articles, pick one with a
 * color and finish, and then builds a single DataSet of greige, finish, warp, selvage, yarn and
 * pattern master data for an Excel report. SetUI holds the grid and list tables bound to the
 * screen, and dicParamater is the shared dictionary that also carries the chosen article keys and
 * format to the report. The host must call SetUp before the window loads, because it supplies the
 * connection and proxy that InitDataBinding uses to build m_GM. A typical run is login, query, row
 * and list selection, then print, which calls GenerateReport and GetData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data.OracleClient;
using System.Diagnostics;
using System.Security;
using ReflectionStudio.Core;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Core.Helpers;
using System.Windows.Media.Animation;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Linq;
using Labs.Filtering;

namespace WPFExcelReport
{
  public partial class ArticleTechnic : DocumentBase
  {
    #region class variables

    /// <summary>
    /// 编译原语字典
    /// </summary>
    private Dictionary<string, object> dicQueryParamater;

    /// <summary>
    /// 全局参数字典
    /// </summary>
    private Dictionary<string, object> dicParamater;

    /// <summary>
    /// 数据库连接
    /// </summary>
    public OracleConnection OracleDB = null;

    /// <summary>
    /// m_Data is created in SetUp and serves the login and the article list queries; m_DataX is
    /// rebuilt on each report only to supply its exAgent to the report writer.
    /// </summary>
    private FinishMasterData m_Data = null;
    private FinishMasterData m_DataX = null;

    /// <summary>
    /// 导入数据
    /// </summary>
    public DataSet dsResult = null;

    /// <summary>
    /// 初始坯布检索模块
    /// </summary>    
    private GreigeMasterData m_GM = null;

    /// <summary>
    /// 用户接口
    /// </summary>
    public DataSet SetUI = null;

    /// <summary>
    /// 当前行
    /// </summary>
    private DataRow dwCurrentRecord = null;

    private System.Windows.Data.CollectionViewSource wAFARBENViewSource;

    /// <summary>
    /// 加载指令
    /// </summary>
    public OracleCommand orlReadCommand = new OracleCommand();

    /// <summary>
    /// When true, GetData converts and pads the typed color and finish codes before they are used
    /// as keys.
    /// </summary>
    public bool IsDirectlyCall = true;
      /// <summary>
      /// Stays empty until a login sets it, so a query before login passes an empty user ID to
      /// LoadWAASTAMM.
      /// </summary>
      private string UserID = "";
      private string myConnString = "user id=intex;data source=intex3;password=<password>";

      /// <summary>
    /// 代理
    /// </summary>
    private IntexReptServBLClient proxy = null;

    #endregion

      /// <summary>
    ///  构造函数
    /// </summary>
    public ArticleTechnic()
    {
      InitializeComponent();
      this.Name = "工艺报表";
      // The DataSet declared as the XAML resource "setUI" is reused so that existing bindings see
      // the same object; a fresh empty DataSet is the fallback when the resource is missing.
      SetUI = (System.Data.DataSet)this.TryFindResource("setUI");
      if (SetUI == null)
      {
        SetUI = new DataSet();
      }
      if (OracleDB != null)
      {
        OracleDB.Close();
      }
      this.txtArticleNum.Text = "请选择品种";
    }

    /// <summary>
    /// 基本环境设置
    /// </summary>
    /// <param name="dicParamater">全局</param>
    public override void SetUp(Dictionary<string, object> dicParamater)
    {
      // These two entries are written before base.SetUp so the base class sees them when it reads
      // the dictionary.
      dicParamater["blBuildCellMastrix"] = true;
      dicParamater["DocType"] = "ARTICLE";
      base.SetUp(dicParamater);
      this.dicParamater = dicParamater;
      // Both casts throw if the host put another type under these keys; m_GM is not built here but
      // later in InitDataBinding, which needs these two values.
      this.OracleDB = (OracleConnection)dicParamater["OracleDB"];
      this.proxy = (IntexReptServBLClient)dicParamater["proxy"];
      m_Data = new FinishMasterData();
      m_Data.OracleDB = OracleDB;
      m_Data.proxy = proxy;
    }



    /// <summary>
    /// 刷新选中行的颜色形态
    /// </summary>
    private void ReloadColorway(string ArticleNum, string ArticleVar)
    {
      // Clone copies only the WAFARBEN schema, so the new row has the right columns without adding
      // anything to SetUI; it only carries the article number and variant as a lookup key.
      DataRow dwSource = SetUI.Tables["WAFARBEN"].Clone().Rows.Add();
      dwSource["WAFART"] = ArticleNum;
      dwSource["WAFVAR"] = ArticleVar;
      DataTable d1 = SetUI.Tables["ARTICLECOLOR"];
      // d1 is the live SetUI table, cleared before being passed in; the returned table is merged
      // back after a second clear and AcceptChanges, so the list shows only the colorways of the
      // current article.
      d1.Clear();
      d1 = m_GM.GetGreigeColorWay(d1, dwSource);
      SetUI.Tables["ARTICLECOLOR"].Clear();
      SetUI.AcceptChanges();
      SetUI.Merge(d1);
      this.listColor.DataContext = SetUI;
    }

    private void ReloadFinish(string ArticleNum, string ArticleVar)
    {
      DataRow dwSource = SetUI.Tables["WAFARBEN"].Clone().Rows.Add();
      dwSource["WAFART"] = ArticleNum;
      dwSource["WAFVAR"] = ArticleVar;
      DataTable d1 = SetUI.Tables["ARTICLEFINISH"];
      d1.Clear();
      // Same pattern as the colorway reload, except that the result is merged without the second
      // clear and AcceptChanges step.
      d1 = m_GM.GetGreigeFinish(d1, dwSource);
      SetUI.Merge(d1);
      this.listFinish.DataContext = SetUI;
    }


    /// <summary>
    /// 尝试连接 FTP 服务器
    /// </summary>
    public void btnLogFTP_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        base.SetUpFtp();
        base.CheckFtp(txtFTPSite.Text.Trim(), 
                                    txtFTPPort.Text.Trim(), 
                                    txtFTPUser.Text.Trim(),
                                    this.txtFTPPwd,
                                    this.IsBelongs2Admin.IsChecked.GetValueOrDefault() && this.IsBelongs2Admin.IsChecked.HasValue,
                                    "");
      }
      catch (System.Exception ex)
      {
        Tracer.Error(ex.StackTrace, ex);
        System.Windows.MessageBox.Show("FTP登录信息有误。请联系你们的破管理员。");
      }
      finally
      {
        // The FTP client is closed whether or not the login check succeeded.
        ftpClient.Close();
      }
    }


    /// <summary>
    /// 当原材料列表发生变化时；刷新：选中的商品；选中商品可接受的颜色；可接受的整理
    /// </summary>
    private void wAFARBENDataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      // A selection that only removes items, or whose first added item is not a DataRowView, is
      // ignored.
      if (e.AddedItems.Count == 0) return;
      System.Data.DataRowView drp1 = e.AddedItems[0] as System.Data.DataRowView;
      if (drp1 == null) return;
      DataRow dwSource = drp1.Row;
      // ArtNum and ArtVar are the column aliases set up by the ARTICLE query in InitDataBinding;
      // both lists are reloaded before the text boxes are filled, so the color and finish choices
      // always belong to the shown article.
      ReloadColorway(dwSource["ArtNum"].ToString(), dwSource["ArtVar"].ToString());
      ReloadFinish(dwSource["ArtNum"].ToString(), dwSource["ArtVar"].ToString());
      this.txtArticleNum.Text   = dwSource["ArtNum"].ToString();
      this.txtArticleVar.Text   = dwSource["ArtVar"].ToString();
    }

    /// <summary>
    /// 尝试根据条件搜索坯布商品
    /// </summary>
    private void btnQuery_Click(object sender, EventArgs e)
    {
      string strArticle = txtArticle.Text;
      SetUI.Tables["ARTICLE"].Clear();
      // The ARTICLE table is cleared first so the merge replaces the previous search result
      // instead of adding to it.
      SetUI.Merge(m_Data.LoadWAASTAMM(UserID, strArticle));
      SetUI.AcceptChanges();
      this.wAFARBENDataGrid.DataContext = SetUI;
    }

    /// <summary>
    /// Builds the report data in stages, each stage reading keys from tables that earlier stages
    /// filled: greige data gives WASTKE, BASTKE and the yarn lists, those give warp and yarn data,
    /// and the collected tables give pattern keys. Any exception is logged and rethrown to the
    /// caller.
    /// </summary>
    private DataSet GetData()
    {
      DataSet dsSource = new DataSet();
      try
      {
        // Starts from a copy of the UI tables, so the report data set also contains ARTICLE,
        // ARTICLECOLOR, ARTICLEFINISH and WAFARBEN.
        dsSource.Merge(SetUI);
        string strArticleNum    = txtArticleNum.Text;
        string strArticleVar    = txtArticleVar.Text;
        string strArticleColor  = txtColor.Text;
        string strArticleFin    = txtFinish.Text;


        if (IsDirectlyCall)
        {
          // The thirteen appended spaces make sure Left receives at least ten characters even when
          // the text box is empty, so the key always has the fixed length of ten.
          strArticleColor = m_GM.Left(m_GM.ConvertGB2312To8859P1(strArticleColor) + "             ", 10);
          strArticleFin   = m_GM.Left(m_GM.ConvertGB2312To8859P1(strArticleFin) + "             ", 10);
        }
        // The chosen keys are stored in the shared dictionary, which GenerateReport passes to the
        // report and to FinishMasterData.
        dicParamater["ArticleNum"]    = strArticleNum;
        dicParamater["ArticleVar"]    = strArticleVar;
        dicParamater["ArticleColor"]  = strArticleColor;
        dicParamater["ArticleFin"]    = strArticleFin;
        string strArtikel = strArticleNum + strArticleVar + strArticleColor;

        // 坯布结构
        dsSource = m_GM.LoadTableStructure(dsSource);
        // The greige lookup uses the color code in WAFZUSATZ; the finish lookup below uses the
        // same article and variant with the finish code instead.
        DataRow  drSource = dsSource.Tables["WAFARBEN"].Clone().Rows.Add();
        drSource["WAFART"]    = strArticleNum;
        drSource["WAFVAR"]    = strArticleVar;
        drSource["WAFZUSATZ"] = strArticleColor;

        dsSource = m_GM.BuildGreigeMasterData(dsSource, drSource);
        dsSource = m_GM.ImportDataTable(dsSource, dsSource.Tables["WAFARBEN"]);
        Tracer.Speak("已读取坯布信息");

        // 成品结构
        FinishMasterData m_Finish = new FinishMasterData();
        m_Finish.OracleDB = OracleDB;
        m_Finish.proxy = proxy;
        drSource = dsSource.Tables["WAFARBEN"].Clone().Rows.Add();
        drSource["WAFART"] = strArticleNum;
        drSource["WAFVAR"] = strArticleVar;
        drSource["WAFZUSATZ"] = strArticleFin;
        dsSource = m_Finish.BuildFinishMasterData(dsSource, drSource);
        dsSource = m_Finish.ImportDataTable(dsSource, dsSource.Tables["WAFINISH"]);
        Tracer.Speak("已读取成品信息");

        // 导入经轴信息
        WarpMasterData m_Warp = new WarpMasterData();
        m_Warp.OracleDB = OracleDB;
        m_Warp.proxy = proxy;
        dsSource = m_Warp.LoadTableStructure(dsSource);
        // One detached row is reused as the key for every warp and selvage beam; each loop pass
        // overwrites all three key fields before BuildWarpMasterData is called, so no earlier
        // value leaks into the next lookup.
        DataRow drWarp = dsSource.Tables["BSFARB"].Clone().Rows.Add();
        foreach (DataRow drRow in dsSource.Tables["WASTKE"].Rows)
        {
          drWarp["BSFKART"]   = drRow["WAKKART"];
          drWarp["BSFKVAR"]   = drRow["WAKKVAR"];
          drWarp["BSFKFARBE"] = m_Warp.GetGB2312Value(drRow, "WAKKFARBE");
          dsSource = m_Warp.BuildWarpMasterData(dsSource, drWarp);
        }
        
        // 导入布边信息
        foreach (DataRow drRow in dsSource.Tables["BASTKE"].Rows)
        {
          drWarp["BSFKART"]   = drRow["BAKKART"];
          drWarp["BSFKVAR"]   = drRow["BAKKVAR"];
          drWarp["BSFKFARBE"] = m_Warp.GetGB2312Value(drRow, "BAKKFARBE");
          dsSource = m_Warp.BuildWarpMasterData(dsSource, drWarp);
        }
        Tracer.Speak("已读取轴信息");


        // 加载纱线信息
        YarnMasterData m_Yarn = new YarnMasterData();
        m_Yarn.OracleDB = OracleDB;
        m_Yarn.proxy = proxy;
        dsSource = m_Yarn.LoadTableStructure(dsSource);
        bool blChanged = true;
        string strART, strVAR, strFarbe;
        DataRow drYarn;
        // dtUnknown has the GSCOLOR schema and works as a queue of yarn keys found in the yarn
        // lists but not yet in GSDAT; its row states tell new keys from ones already handled.
        DataTable dtUnknown = dsSource.Tables["GSCOLOR"].Clone();
        // Each pass scans the warp, selvage and GASTGA yarn lists, queues keys that are neither in
        // GSDAT nor already in dtUnknown, then loads only the rows added in this pass. If
        // BuildYarnMasterData adds rows to the scanned tables, the next pass picks them up; the
        // loop ends after a pass that queues nothing new.
        while (blChanged)
        {
          foreach (DataRow drRow in dsSource.Tables["WASTGA"].Rows)
          {
            strART      = drRow["WAGGART"].ToString();
            strVAR      = drRow["WAGGVAR"].ToString();
            strFarbe    = m_Yarn.GetGB2312Value(drRow, "WAGGFARBE");
            if (!m_Yarn.YarnExist(dsSource.Tables["GSDAT"], strART, strVAR))
            {
              if (!m_Yarn.YarnExist(dtUnknown, strART, strVAR))
              {
                drYarn = dtUnknown.Rows.Add();
                drYarn["GSCART"]      = strART;
                drYarn["GSCVAR"]      = strVAR;
                drYarn["GSCFARBE"]    = strFarbe;
              }
            }
          }
          foreach (DataRow drRow in dsSource.Tables["BASTGA"].Rows)
          {
            strART      = drRow["BAGGART"].ToString();
            strVAR      = drRow["BAGGVAR"].ToString();
            strFarbe    = m_Yarn.GetGB2312Value(drRow, "BAGGFARBE");
            if (!m_Yarn.YarnExist(dsSource.Tables["GSDAT"], strART, strVAR))
            {
              if (!m_Yarn.YarnExist(dtUnknown, strART, strVAR))
              {
                drYarn = dtUnknown.Rows.Add();
                drYarn["GSCART"]      = strART;
                drYarn["GSCVAR"]      = strVAR;
                drYarn["GSCFARBE"]    = strFarbe;
              }
            }
          }
          foreach (DataRow drRow in dsSource.Tables["GASTGA"].Rows)
          {
            strART      = drRow["GAGGART"].ToString();
            strVAR      = drRow["GAGGVAR"].ToString();
            // Unlike the two lists above, the GASTGA color is read with ToString rather than
            // GetGB2312Value.
            strFarbe    = drRow["GAGGFARBE"].ToString();
            if (!m_Yarn.YarnExist(dsSource.Tables["GSDAT"], strART, strVAR))
            {
              if (!m_Yarn.YarnExist(dtUnknown, strART, strVAR))
              {
                drYarn = dtUnknown.Rows.Add();
                drYarn["GSCART"]      = strART;
                drYarn["GSCVAR"]      = strVAR;
                drYarn["GSCFARBE"]    = strFarbe;
              }
            }
          }
          blChanged = false;

          // 按顺序读完未知纱线; rows stay in dtUnknown, so a yarn the loader cannot find is tried once
          foreach (DataRow dr in dtUnknown.Select(null, null, DataViewRowState.Added))
          {
            blChanged = true;
            dsSource = m_Yarn.BuildYarnMasterData(dsSource, dr);
          }
          // AcceptChanges turns this pass's Added rows into Unchanged, so the next Select returns
          // only keys queued in the following pass.
          dtUnknown.AcceptChanges();
        }

        Tracer.Speak("已读取纱线信息");

        // 花型图形
        PatternMasterData m_Pattern = new PatternMasterData();
        m_Pattern.OracleDB = OracleDB;
        m_Pattern.proxy = proxy;
        dsSource = m_Pattern.LoadTableStructure(dsSource);
        DataTable dt;
        // The Pattern table is a work list of lookups to run; it is created on first use and
        // emptied otherwise, so every report starts with only the current article's pattern keys.
        if (!dsSource.Tables.Contains("Pattern"))
        {
          dt = new DataTable("Pattern");
          dt.Columns.Add("PatternTable", typeof(string));
          dt.Columns.Add("PatternType", typeof(string));
          dt.Columns.Add("PatternKeyName", typeof(string));
          dt.Columns.Add("PatternKey", typeof(string));
          dsSource.Tables.Add(dt);
        }
        else
        {
          dt = dsSource.Tables["Pattern"];
          dt.Clear();
          dt.AcceptChanges();
        }

        DataRow dr1;
        // Each row pairs a source table and key column with a trimmed key value; for example a
        // BSSATZ row yields one WarpPattern lookup in WTSAER by WTBSRFNR.
        foreach (DataRow dr2 in dsSource.Tables["BSSATZ"].Rows)
        {
          dr1 = dt.Rows.Add();
          dr1["PatternTable"]     = "WTSAER";
          dr1["PatternType"]      = "WarpPattern";
          dr1["PatternKeyName"]   = "WTBSRFNR";
          dr1["PatternKey"]       = dr2["BSSRFNR"].ToString().Trim();
        }
        textBox1.Text = "已读经纱排花信息";

        // Every warp beam adds two lookups, one each for the left and right selvage, both in
        // WTLEIST.
        foreach (DataRow dr2 in dsSource.Tables["WASTKE"].Rows)
        {
          dr1 = dt.Rows.Add();
          dr1["PatternTable"]     = "WTLEIST";
          dr1["PatternType"]      = "SelvageLeftPattern";
          dr1["PatternKeyName"]   = "WTLLEIST";
          dr1["PatternKey"]       = dr2["WAKLLEIST"].ToString().Trim();

          dr1 = dt.Rows.Add();
          dr1["PatternTable"]     = "WTLEIST";
          dr1["PatternType"]      = "SelvageRightPattern";
          dr1["PatternKeyName"]   = "WTLLEIST";
          dr1["PatternKey"]       = dr2["WAKRLEIST"].ToString().Trim();
        }
        textBox1.Text = "已布边轴信息";


        // Each WASTAMM row adds a weave repeat lookup keyed by WABIND and a denting lookup keyed
        // by WAEINZNR.
        foreach (DataRow dr2 in dsSource.Tables["WASTAMM"].Rows)
        {
          dr1 = dt.Rows.Add();
          dr1["PatternTable"]     = "SDDAT";
          dr1["PatternType"]      = "WeaveRepeat";
          dr1["PatternKeyName"]   = "SDKEY";
          dr1["PatternKey"]       = dr2["WABIND"].ToString().Trim();

          dr1 = dt.Rows.Add();
          dr1["PatternTable"]     = "WTEINZ";
          dr1["PatternType"]      = "Denting";
          dr1["PatternKeyName"]   = "WTEEINZNR";
          dr1["PatternKey"]       = dr2["WAEINZNR"].ToString().Trim();
        }
        textBox1.Text = "已读取穿综插筘信息";

        foreach (DataRow dr2 in dsSource.Tables["WTGEW"].Rows)
        {
          dr1 = dt.Rows.Add();
          dr1["PatternTable"]     = "WTSCHUSS";
          dr1["PatternType"]      = "WeftPattern";
          dr1["PatternKeyName"]   = "WTSSFLGNR";
          dr1["PatternKey"]       = dr2["WTGSFLG"].ToString().Trim();
        }
        textBox1.Text = "已读取纬向排花信息";

        foreach (DataRow dr2 in dsSource.Tables["WASTPASS"].Rows)
        {
          dr1 = dt.Rows.Add();
          dr1["PatternTable"]     = "WTPASS";
          dr1["PatternType"]      = "DraftingNumber";
          dr1["PatternKeyName"]   = "WTPPASSNR";
          dr1["PatternKey"]       = dr2["WSPPASS"].ToString().Trim();
        }
        textBox1.Text = "已读穿综信息";

        // 剩余花型图形一次做出
        foreach (DataRow dr in dt.Rows)
        {
          dsSource = m_Pattern.BuildPatternMasterData(dsSource, dr);
          textBox1.Text = "已读花型信息：" + dr["PatternType"].ToString();
        }
      }
      catch (System.Exception ex)
      {
        Tracer.Error(ex.StackTrace, ex);
        throw;
      }
      return dsSource;
    }

    /// <summary>
    /// 读取所选数据生成报表
    /// </summary>
    public void GenerateReport(string PrintType = "DirectPrint")
    {
      try
      {
        Tracer.Speak("开始生成报表");
        DataSet MainData = GetData();

        // The report gets the same dictionary, which by now holds the article keys from GetData
        // and the FORMAT entry set by the print button.
        m_DataX = new FinishMasterData(dicParamater);
        m_DataX.proxy = proxy;
        m_DataX.OracleDB = OracleDB;
        GreigeMasterReport report = new GreigeMasterReport(dicParamater);
        report.dsSource     = MainData;
        report.exAgent      = m_DataX.exAgent;
        // Reuses the FTP client that this window keeps from the base class.
        report.ftpClient    = this.ftpClient;
        report.WriteExcelReport(PrintType);
        Tracer.Speak("报表生成完毕");
      }
      catch (System.Exception ex)
      {
        Tracer.Error(ex.StackTrace, ex);
      }
    }

    private void listColor_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count == 0) return;
      System.Data.DataRowView drp1 = e.AddedItems[0] as System.Data.DataRowView;
      // ArtColor and ArtFin are the aliases defined by the ARTICLECOLOR and ARTICLEFINISH queries
      // in InitDataBinding.
      DataRow dwSource = drp1.Row;
      txtColor.Text = dwSource["ArtColor"].ToString();
    }

    private void listFinish_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count == 0) return;
      System.Data.DataRowView drp1 = e.AddedItems[0] as System.Data.DataRowView;
      DataRow dwSource = drp1.Row;
      txtFinish.Text = dwSource["ArtFin"].ToString();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // Failures while setting up the bindings are only logged, which leaves m_GM or the UI
        // tables possibly incomplete for later handlers.
        InitDataBinding();
      }
      catch (System.Exception ex)
      {
        Tracer.Error(ex.StackTrace, ex);
      }
    }

    /// <summary>
    /// 初始化界面数据结构
    /// </summary>
    public void InitDataBinding()
    {
      // 确定坯布检索器
      m_GM = new GreigeMasterData(this.OracleDB, this.proxy, "        ");


      // UI
      if (!SetUI.Tables.Contains("ARTICLEVAR")) { SetUI.Tables.Add("ARTICLEVAR"); }
      if (!SetUI.Tables.Contains("ARTICLE")) { SetUI.Tables.Add("ARTICLE"); }
      if (!SetUI.Tables.Contains("ARTICLEFINISH")) { SetUI.Tables.Add("ARTICLEFINISH"); }
      if (!SetUI.Tables.Contains("ARTICLECOLOR")) { SetUI.Tables.Add("ARTICLECOLOR"); }

      orlReadCommand  = OracleDB.CreateCommand();
      orlReadCommand.CommandText = "SELECT WAART AS ArtNum, WAVAR as ArtVar,WABEZ as ArtDes FROM INTEX.WASTAMM WHERE RowNum<1";
      dsResult = m_GM.Connect2Proxy(orlReadCommand);
      if (dsResult.Tables.Count > 0)
      {
        dsResult.Tables[0].TableName = "ARTICLE";
        // ARTICLE goes through ImportDataTable while the other three schemas are merged directly.
        foreach (DataTable dt in dsResult.Tables) SetUI = m_GM.ImportDataTable(SetUI, dt);
      }
      
      // 指令得到颜色型 
      orlReadCommand.CommandText = "SELECT WAFART as ArtNum,\tWAFVAR as ArtVar,\t WAFZUSATZ as ArtColor,WAFBEZ as ColorDes FROM INTEX.WAFARBEN WHERE RowNum<1";
      dsResult = m_GM.Connect2Proxy(orlReadCommand);
      if (dsResult.Tables.Count > 0)
      {
        dsResult.Tables[0].TableName = "ARTICLECOLOR";
        SetUI.Merge(dsResult);
      }
      // 指令得到整理型
      orlReadCommand.CommandText = "SELECT WAFART as ArtNum,\tWAFVAR as ArtVar,\t WAFZUSATZ as ArtFin,WAFBEZ as FinishDes FROM INTEX.WAFARBEN WHERE RowNum<1";
      dsResult = m_GM.Connect2Proxy(orlReadCommand);
      if (dsResult.Tables.Count > 0)
      {
        dsResult.Tables[0].TableName = "ARTICLEFINISH";
        SetUI.Merge(dsResult);
      }
      // 得到数据集

      orlReadCommand.CommandText = @"SELECT *  FROM INTEX.WAFARBEN WHERE RowNum<1";
      dsResult = m_GM.Connect2Proxy(orlReadCommand);
      if (dsResult.Tables.Count > 0)
      {
        dsResult.Tables[0].TableName = "WAFARBEN";
        SetUI.Merge(dsResult);
      }
      SetUI.AcceptChanges();
      wAFARBENDataGrid.DataContext = this.SetUI;
    }

    private void btnLogIn_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string strCompany = dicParamater["Company"].ToString().Trim();
        // The user ID is upper-cased and given eight trailing spaces before Left, so an empty or
        // short entry still yields the eight-character form used in m_Data and UserID.
        string strUserID  = m_Data.Left(txtUserID.Text.ToUpper() + "        ", 8);
        DataSet tmp = new DataSet();
        tmp.Tables.Clear();
        tmp.AcceptChanges();
        // The article grid is bound to an empty DataSet before the login so that no earlier
        // results stay visible if the login fails.
        this.wAFARBENDataGrid.DataContext = tmp;
        // For one configured company the login goes through m_Data.LogIn with client, user and
        // password; every other company skips that call and loads the user's article list at once.
        if (strCompany == "ZENVAREL")
        {
          string strMANDANT = txtMANDANT.Text.ToUpper();
          SecureString ssPassword = txtPassword.SecurePassword;
          DataSet dsResult = m_Data.LogIn(strMANDANT,
                                          strUserID,
                                          ssPassword);
          // The query button is enabled and the user, client and language code are stored only
          // inside this loop, so a login returning no HRSTAMM row changes none of them; with
          // several rows the last one wins.
          foreach (DataRow dr in dsResult.Tables["HRSTAMM"].Rows)
          {
            this.txtSPRACHKZ.Text       = dr["HRSPRKZ"].ToString();
            this.btnQuery.IsEnabled     = true;
            this.UserID                 = strUserID;
            m_Data.UserID               = strUserID;
            m_Data.MANDANT              = strMANDANT;
            m_Data.SPRACHKZ             = this.txtSPRACHKZ.Text.Trim();
          }
        }
        else
        {
          m_Data.UserID = strUserID;
          this.UserID = strUserID;
          tmp.Merge(m_Data.LoadWAASTAMM(UserID, ""));
          tmp.AcceptChanges();
          this.wAFARBENDataGrid.DataContext = tmp;
        }
      }
      catch (System.Exception ex)
      { 
        Tracer.Error(ex.StackTrace, ex);
      }
      finally
      { }
    }

    private void btnPrint_Click(object sender, RoutedEventArgs e)
    {
      using (new LongOperation(this, "生成工艺表"))
      {
        string strFormat = this.cmbFormat.Text;
        // FORMAT is set before GenerateReport because the report reads it from the shared
        // dictionary.
        if (dicParamater.ContainsKey("FORMAT")) { dicParamater["FORMAT"] = strFormat; }
        else { dicParamater.Add("FORMAT", strFormat); }
        GenerateReport("OpenExcel");
      }
    }
  }
}
