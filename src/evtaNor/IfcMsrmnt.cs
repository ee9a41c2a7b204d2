/*
 * Keeps one measurement over an IFC model in a two-table DataSet: one row of measurement fields
 * and one row per model version, each holding a value and a flag. The constructor either creates a
 * new record or loads an existing one. Property setters change in-memory fields, and Save copies
 * them into the rows before DoSave sends the DataSet to Proj.Services. DoSave then broadcasts a
 * change notification that tree views use to refresh. Calculate evaluates the bracketed expression
 * against the filtered model elements and stores the result as the value for the current model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using ILStandardLIB;
using HostServices;
using bririzoLib;


using ILVSLib;
using Extensions;
using EvalExp;

using exnLib;

namespace evtaNor {
  public class IfcMsrmnt : BaseObject, INotifyPropertyChanged {

    #region Public Members

    /// <summary>
    /// DocId starts as modelTree.ModelId; for an existing record, Load later overwrites it from the
    /// stored row.
    /// </summary>
    public static IfcMsrmnt Load(Guid operationId, IProjectDomainExt proj, IIfcModel modelTree, Guid msrmntId) {
      return new IfcMsrmnt(operationId, proj, modelTree, modelTree.ModelId, msrmntId);
    }
    #endregion

    #region Notification Interface
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
    #region Properties

    public Guid OperationId { get; set; }
    public IProjectDomainExt Proj { get; set; }
    public IIfcModel Model { get; set; }
    public List<IfcMsrmntVersion> Versions { get; set; }
    /// <summary>
    /// Number of decimals that Calculate rounds summed property values to.
    /// </summary>
    public int DecimalsNo { get { return 2; } }

    #region IS... Infrastructure

    private DataSet m_MsrmntDataset = null;

    /// <summary>
    /// Created lazily. DoLoad resets the field to null, so each load starts from a fresh DataSet
    /// and any earlier unsaved rows are dropped.
    /// </summary>
    public DataSet MsrmntDataset {
      get {
        if (m_MsrmntDataset == null)
          m_MsrmntDataset = new DataSet();
        return m_MsrmntDataset;
      }
    }


    public bool IsDeleteMsrmnt { get; set; }

    #endregion

    #region Measurement Info Fields
    public Guid Id { get; set; }
    public Guid ProjId { get { return Proj.ProjGID; } }
    public Guid DocId { get; set; }
    public Guid OwnerId { get; set; }
    public IfcFilter Filter { get; set; }
    private string m_Descr = String.Empty;
    public string Descr {
      get => m_Descr;
      set {
        if (svStr(ref m_Descr, value))
          OnPropertyChanged();
      }
    }
    private string m_VisibleProps = String.Empty;
    public string VisibleProps {
      get => m_VisibleProps;
      set {
        if (svStr(ref m_VisibleProps, value))
          OnPropertyChanged();
      }
    }
    private byte[] m_ElmntsLayout = null;
    public byte[] ElmntsLayout {
      get => m_ElmntsLayout;
      set {
        if (svByteArr(ref m_ElmntsLayout, value))
          OnPropertyChanged();
      }
    }
    private string m_Expression = String.Empty;
    public string Expression {
      get => m_Expression;
      set {
        if (svStr(ref m_Expression, value))
          OnPropertyChanged();
      }
    }
    private Guid m_WbsId = Guid.Empty;
    public Guid WbsId {
      get => m_WbsId;
      set {
        if (svGuid(ref m_WbsId, value))
          OnPropertyChanged();
      }
    }
    /// <summary>
    /// Reads and writes only the version entry that matches the current Model.ModelId;
    /// GetModelValue explains when it reads as 0.
    /// </summary>
    public double Value {
      get {
        return GetModelValue();
      }
      set {
        if (SetModelValue(value)) OnPropertyChanged();
      }
    }
    public DataTable TblMsrmnt { get { return MsrmntDataset.Tables[DataItem.Msrmnts.ToString()]; } }
    public DataTable TblMsrmntVersions { get { return MsrmntDataset.Tables[DataItem.IfcModelVersions.ToString()]; } }
    /// <summary>
    /// Every row-based accessor relies on the table holding exactly one row;
    /// ilLIB.ThrowExceptionSNH is called when the table is missing or the row count differs.
    /// </summary>
    private DataRow MsrmntRow {
      get {
        if (TblMsrmnt == null)
          ilLIB.ThrowExceptionSNH("Measurement table not found");
        else if (TblMsrmnt.Rows.Count != 1)
          ilLIB.ThrowExceptionSNH(String.Format("Measurement not found ({0})", TblMsrmnt.Rows.Count));
        return TblMsrmnt.Rows[0];
      }
    }
    private DataRowState MsrmntRowState { get { return MsrmntRow.RowState; } }

    #endregion

    #region Original Values

    /// <summary>
    /// Id of the row as last saved, read from the row's Original version when the row is deleted;
    /// IfcMsrmntsTree uses it to find the matching tree node.
    /// </summary>
    public Guid MsrmntIdOriginal { get; set; }

    #endregion Original Values


    #endregion Properties
    #region Dirty State Properties

    /// <summary>
    /// Filter state counts too, so editing only the filter still lets Save write.
    /// </summary>
    public override bool IsDirty {
      get {
        if (base.IsDirty || Filter.IsDirty) return true;
        return false;
      }
    }

    #endregion Dirty State Properties

    #region Implementation

    /// <summary>
    /// An empty msrmntId goes through New, which loads with no id and then calls Save; any other id
    /// goes through Load, which reads the stored record.
    /// </summary>
    public IfcMsrmnt(Guid operationId, IProjectDomainExt proj, IIfcModel modelTree, Guid docId, Guid msrmntId) {
      Id = msrmntId;
      OperationId = operationId;
      Proj = proj;
      Model = modelTree;
      DocId = docId;

      // Filter and Versions must exist before New or Load runs, because Load fills both and Save
      // reads them.
      Filter = new IfcFilter(this);
      Versions = new List<IfcMsrmntVersion>();

      if (msrmntId == Guid.Empty)
        New();
      else Load();
    }

    private void OnPropertyChanged(string propertyName = null) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns 0 when no version exists for the current model or when its Flag is not 1; for
    /// example, a version with Value 12.5 and Flag 0 reads as 0.
    /// </summary>
    private double GetModelValue() {
      IfcMsrmntVersion v = Versions.Where(p => p.ModelId == Model.ModelId).FirstOrDefault();
      return (v != null) ? (v.Flag == 1 ? v.Value : 0) : 0;
    }

    /// <summary>
    /// Returns true only when svDouble reports a change against the current reading. An existing
    /// version gets the new value; otherwise a version flagged 1 is added for the current model.
    /// </summary>
    private bool SetModelValue(double value) {
      double v = GetModelValue();
      if (svDouble(ref v, value)) {
        IfcMsrmntVersion ver = Versions.Where(p => p.ModelId == Model.ModelId).FirstOrDefault();
        if (ver != null)
          ver.Value = value;
        else {
          ver = new IfcMsrmntVersion { ModelId = Model.ModelId, Flag = 1, Value = value };
          Versions.Add(ver);
        }
        return true;
      } else
        return false;
    }

    public override void SetIsClean() {
      base.SetIsClean();
      Filter.SetIsClean();
    }
    #region Data Storage Access

    /// <summary>
    /// In ADO.NET a deleted row only exposes its Original version, so reading a deleted row falls
    /// back to it; this lets DoSave read the id after Delete.
    /// </summary>
    public object gv(MsrmntIfcFields msrmntField) {
      return MsrmntRowState != DataRowState.Deleted ? MsrmntRow[msrmntField.ToString()] : MsrmntRow[msrmntField.ToString(), DataRowVersion.Original];
    }

    public int gvInt(MsrmntIfcFields msrmntField) {
      return ilLIB.o2i(gv(msrmntField));
    }

    public string gvStr(MsrmntIfcFields msrmntField) {
      return ilLIB.o2s(gv(msrmntField));
    }

    public Guid gvGuid(MsrmntIfcFields msrmntField) {
      return ilLIB.o2g(gv(msrmntField));
    }

    #endregion gvXXXX Methods

    /// <summary>
    /// Fills both tables for this Id in one call. With Id still empty, as it is when coming from
    /// New, Save later creates the measurement row if the table holds none.
    /// </summary>
    private void DoLoad() {
      m_MsrmntDataset = null;

      Proj.Services.LoadData(OperationId, MsrmntDataset, new DataItem[] { DataItem.Msrmnts, DataItem.IfcModelVersions },
      new string[] { Proj.ProjGID.ToString(), Proj.ProjGID.ToString() }, new object[] { new MsrmntsLoadParams { MsrmntId = Id }, new IfcModelVersionsLoadParams { MsrmntId = Id } });
    }

    /// <summary>
    /// The default expression counts the filtered elements through the model's calculated Count
    /// property.
    /// </summary>
    public void New() {
      Descr = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("Measurement") + "...";
      DoLoad();

      Expression = "[" + IfcModel.CalculatedProps + ".Count]";

      Save();
    }

    public void Load() {
      DoLoad();

      // Assumes the load returned a row; the DocId read here replaces the model id that the static
      // Load passed in.
      Id = TblMsrmnt.Rows[0].Field<Guid>(MsrmntIfcFields.MSRMNTIFCGID.ToString());
      DocId = TblMsrmnt.Rows[0].Field<Guid>(MsrmntIfcFields.MSRMNTIFCMODELGID.ToString());
      OwnerId = TblMsrmnt.Rows[0].Field<Guid>(MsrmntIfcFields.MSRMNTIFCOWNERGID.ToString());
      Descr = TblMsrmnt.Rows[0].Field<String>(MsrmntIfcFields.MSRMNTIFCDESCR.ToString());
      VisibleProps = TblMsrmnt.Rows[0].Field<String>(MsrmntIfcFields.MSRMNTIFCVISIBLEPROPS.ToString());
      ElmntsLayout = TblMsrmnt.Rows[0].Field<Byte[]>(MsrmntIfcFields.MSRMNTIFCELMNTLAYOUT.ToString());
      Expression = TblMsrmnt.Rows[0].Field<String>(MsrmntIfcFields.MSRMNTIFCEXPRESSION.ToString());
      WbsId = TblMsrmnt.Rows[0].Field<Guid>(MsrmntIfcFields.MSRMNTIFCWBSGID.ToString());

      Filter.ElmntsType = TblMsrmnt.Rows[0].Field<String>(MsrmntIfcFields.MSRMNTIFCELMNTSTYPE.ToString());
      Filter.ActiveStr = TblMsrmnt.Rows[0].Field<String>(MsrmntIfcFields.MSRMNTIFCSHEETSFILTER.ToString());
      Filter.ElmntsUnChecked = TblMsrmnt.Rows[0].Field<String>(MsrmntIfcFields.MSRMNTIFCELMNTSUNCHECKED.ToString());
      Filter.IsEnabled = true;

      // Clears dirty state after the setters above have run, so a freshly loaded record starts
      // clean; Versions is a plain list and is filled only afterwards.
      SetIsClean();

      Versions.Clear();
      foreach (DataRow dr in TblMsrmntVersions.Rows) {
        Guid modelId = dr.Field<Guid>(MsrmntIfcFields.IMVIFCMODELGID.ToString());
        double value = dr.Field<Double>(MsrmntIfcFields.IMVIFCVALUE.ToString());
        short flag = dr.Field<Int16>(MsrmntIfcFields.IMVIFCFLAG.ToString());
        IfcMsrmntVersion iMsrmntV = new IfcMsrmntVersion { ModelId = modelId, Value = value, Flag = flag };
        Versions.Add(iMsrmntV);
      }

    }

    /// <summary>
    /// Marks the rows of both tables as deleted and forces the dirty flag so that Save does not
    /// return early; Save then takes its deletion branch.
    /// </summary>
    public void Delete() {
      TblMsrmnt.DeleteRows();
      TblMsrmntVersions.DeleteRows();
      SetIsDirty();
      Save();
    }

    /// <summary>
    /// Read through gv, so this also works for a deleted row.
    /// </summary>
    private void StoreOriginal() {
      MsrmntIdOriginal = gvGuid(MsrmntIfcFields.MSRMNTIFCGID);
    }

    /// <summary>
    /// Every table gets this object as its save content. Dirty state is cleared only after SaveData
    /// returns, and the notification goes out last so listeners see the saved state.
    /// </summary>
    private void DoSave() {
      StoreOriginal();

      object[] content = new object[MsrmntDataset.Tables.Count];
      for (int i = 0; i < content.Length; i++)
        content[i] = this;

      Proj.Services.SaveData(OperationId, MsrmntDataset, content, null, null, false, false);

      SetIsClean();

      ILVSLib.Notifications.NotificationsManager.SendNotification(new MeasurementNotificationMessage(Proj.ProjGID) {
        Code = MeasurementNotificationCode.Change,
        Msrmnt = this
      });
    }
    /// <summary>
    /// Either flags a deletion, when the existing row is Deleted, or writes every field into the
    /// row and rebuilds the version rows from Versions; DoSave runs in both cases.
    /// </summary>
    public void Save() {
      if (!IsDirty) return;

      if (TblMsrmnt.Rows.Count > 0 && MsrmntRowState == DataRowState.Deleted)
        IsDeleteMsrmnt = true;
      else {
        IsDeleteMsrmnt = false;
        DataRow r = null;
        if (TblMsrmnt.Rows.Count > 0)
          r = TblMsrmnt.Rows[0];
        else {
          // When the table is empty, the row is created here with a fresh Id, the project's owner
          // id and an empty WBS id.
          Id = Guid.NewGuid();
          r = TblMsrmnt.NewRow();

          r[MsrmntIfcFields.MSRMNTIFCPROJGID.ToString()] = Proj.ProjGID;
          r[MsrmntIfcFields.MSRMNTIFCGID.ToString()] = Id;
          r[MsrmntIfcFields.MSRMNTIFCMODELGID.ToString()] = DocId;
          r[MsrmntIfcFields.MSRMNTIFCOWNERGID.ToString()] = Proj.MSRMNTOwnerGID;
          r[MsrmntIfcFields.MSRMNTIFCWBSGID.ToString()] = Guid.Empty;

          TblMsrmnt.Rows.Add(r);
        }

        r[MsrmntIfcFields.MSRMNTIFCDESCR.ToString()] = Descr;
        r[MsrmntIfcFields.MSRMNTIFCELMNTSTYPE.ToString()] = Filter.ElmntsType;
        r[MsrmntIfcFields.MSRMNTIFCSHEETSFILTER.ToString()] = Filter.ActiveStr;
        // Unchecked elements come from Filter.GetUnCheckedElmnts, not from the ElmntsUnChecked
        // string that Load set.
        r[MsrmntIfcFields.MSRMNTIFCELMNTSUNCHECKED.ToString()] = Filter.GetUnCheckedElmnts();
        r[MsrmntIfcFields.MSRMNTIFCVISIBLEPROPS.ToString()] = VisibleProps;
        r[MsrmntIfcFields.MSRMNTIFCELMNTLAYOUT.ToString()] = ElmntsLayout;
        r[MsrmntIfcFields.MSRMNTIFCWBSGID.ToString()] = WbsId;
        r[MsrmntIfcFields.MSRMNTIFCEXPRESSION.ToString()] = Expression;

        // Version rows are always deleted and re-added from Versions, so the stored set mirrors
        // the list, including entries added by SetModelValue.
        TblMsrmntVersions.DeleteRows();
        foreach (IfcMsrmntVersion version in Versions) {
          r = TblMsrmntVersions.NewRow();
          r[MsrmntIfcFields.IMVIFCPROJGID.ToString()] = Proj.ProjGID;
          r[MsrmntIfcFields.IMVIFCIFCMSRMNTGID.ToString()] = Id;
          r[MsrmntIfcFields.IMVIFCMODELGID.ToString()] = version.ModelId;
          r[MsrmntIfcFields.IMVIFCVALUE.ToString()] = version.Value;
          r[MsrmntIfcFields.IMVIFCFLAG.ToString()] = version.Flag;

          TblMsrmntVersions.Rows.Add(r);
        }
      }

      DoSave();
    }

    /// <summary>
    /// Saves this record, loads a second copy by Id, then gives the copy a new Id and turns its row
    /// into an insert; returns the new Id.
    /// </summary>
    public Guid Clone() {
      Save();
      IfcMsrmnt m = IfcMsrmnt.Load(OperationId, Proj, Model, Id);
      m.Id = Guid.NewGuid();
      m.TblMsrmnt.Rows[0][MsrmntIfcFields.MSRMNTIFCGID.ToString()] = m.Id;
      // AcceptChanges comes first because DataRow.SetAdded only works on an Unchanged row.
      m.TblMsrmnt.Rows[0].AcceptChanges();
      m.Descr = m.Descr + "...";
      m.TblMsrmnt.Rows[0].SetAdded();
      // Clear removes the loaded version rows outright instead of marking them deleted, so saving
      // the copy does not delete the source's versions; Save rebuilds them from the copied
      // Versions list under the new Id.
      m.TblMsrmntVersions.Clear();
      m.Save();
      return m.Id;
    }

    /// <summary>
    /// Returns true without touching Value when Expression is empty. Returns false, leaving Value
    /// unchanged, when any step fails to parse or evaluate.
    /// </summary>
    public bool Calculate(List<IIfcObject> visibleCheckedObjects) {
      if (string.IsNullOrEmpty(Expression))
        return true;
      List<string> expressions = new List<string>();

      int vars_no = 0;
      string expr = Expression;
      // Each [token] becomes a variable. With the default expression [X.Count] and 4 elements, the
      // list ends as "v1:=4" followed by "v1". A "[" with no later "]" ends the loop, and the
      // bracket stays in the final text.
      while (true) {
        int idx1 = expr.IndexOf("[");
        if (idx1 < 0) break;
        int idx2 = expr.IndexOf("]", idx1);
        if (idx2 < 0) break;

        string Ifc_expr = expr.Substring(idx1 + 1, idx2 - idx1 - 1);
        // Objects supplied by the caller are used first; otherwise the mediator supplies the
        // filtered elements, queried again for each token.
        List<IIfcObject> filterElmnts = visibleCheckedObjects ?? Proj.MdtrExec(ProjMdtrActions.GetElmntsFilter, this) as List<IIfcObject>;
        double val = 0;
        // For calculated properties, only a .Count suffix yields a value; any other calculated
        // name contributes 0.
        if (Model.PropIsCalculated(Ifc_expr, Filter.ElmntsType)) {
          if (Ifc_expr.EndsWith(".Count", StringComparison.InvariantCultureIgnoreCase))
            val = filterElmnts.Count();
        } else {
          // StrUpToToken takes the group part from Ifc_expr by reference. Elements whose value
          // cannot be read or converted are skipped silently.
          string ifc_group = ILStandardLIB.ilStandardLIB.StrUpToToken(ref Ifc_expr, ".");
          foreach (IIfcObject elmnt in filterElmnts) {
            try {
              val += Model.GetPropValue(elmnt, ifc_group, Ifc_expr).toDouble();
            } catch { }
          }
          val = numericExt.Rnd(val, DecimalsNo);
        }

        // Variables are numbered from 1 in order of appearance. Each token's span in expr is
        // replaced by the variable name, so the next search finds the remaining brackets.
        vars_no = vars_no + 1;
        string v_text = "v" + ilLIB.Num2Str(vars_no);
        expressions.Add(v_text + ":=" + ilLIB.Num2Calc(val.ToString()));
        expr = expr.Remove(idx1, idx2 - idx1 + 1);
        expr = expr.Insert(idx1, v_text);
      }
      expressions.Add(expr);

      object result = null;
      // The expressions run in order, so every assignment is made before the final expression;
      // only the first is built with true, and the last result becomes Value.
      for (int i = 0; i < expressions.Count; i++) {
        Expression calcExp = new Expression(expressions[i], i == 0);
        if (calcExp.Errors.Count > 0)
          return false;
        result = calcExp.Eval();
        if (calcExp.Errors.Count > 0)
          return false;
      }

      // The result is stored for the current model only, and the record is marked dirty so that
      // the next Save writes it.
      Value = Convert.ToDouble(result);
      SetIsDirty();

      return true;
    }
    #endregion Implementation
  } //class IfcMsrmnt

} //namespace
