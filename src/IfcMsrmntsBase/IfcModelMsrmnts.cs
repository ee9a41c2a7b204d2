/*
 * Keeps a bindable list of a project's IFC measurements in step with edits announced through
 * notifications. The constructor registers the instance as a notification client grouped under the
 * project GID. Load fills Msrmnts from the host data service for one model. Each Change
 * notification passes the edited measurement to Update, which removes, refreshes or adds the
 * matching row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bririzoLib;
using ILVSLib.Notifications;
using ILVSLib;
using HostServices;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace evtaNor
{
    public class IfcModelMsrmnts : ILVSLib.INotificationClient
    {
        public Guid NtfctnClientId { get { return new Guid("{10677324-1A85-46D5-BD4B-7191E0601CAE}"); } }
        public Guid NtfctnGroupId { get { return Proj.ProjGID; } }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.ncMeasurementServer; } }

        public BindingList<IfcMsrmntRow> Msrmnts { get; set; }
        IProjectDomainExt Proj;
        public IfcModelMsrmnts(IProjectDomainExt proj)
        {
            Proj = proj;
            NotificationsManager.AddNotificationClient(this);
        }
        public void Load(Guid modelId)
        {
            Cursor saveCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Requests measurements of type 200 for the given model; the rows of the first
                // returned table become IfcMsrmntRow items, in a new list that replaces the old
                // one.
                DataSet dsMsrmnts = Proj.Services.LoadData(Guid.Empty, null,
                    new DataItem[1] { DataItem.HostData }, new string[] { Proj.ProjGID.ToString() },
                     new object[1] { new MsrmntsLoadParams() { ModelId = modelId, MsrmntType = new int[] { 200 } } },
                    ObjectUseMode.fmView);
                var msrmnts = from drMsrmnt in dsMsrmnts.Tables[0].AsEnumerable() select new IfcMsrmntRow(drMsrmnt);
                Msrmnts = new BindingList<IfcMsrmntRow>(msrmnts.ToList());
            }
            finally
            {
                // The cursor is restored in finally, so a failed load does not leave the wait
                // cursor showing.
                Cursor.Current = saveCursor;
            }
        }
        public void Update(IfcMsrmnt msrmnt)
        {
            if (msrmnt == null) return;
            // Rows are matched on MsrmntIdOriginal. Load must have run first, because Msrmnts is
            // null until then.
            IEnumerable<IfcMsrmntRow> sharedMsrmnts = Msrmnts.Where(s => s.Id == msrmnt.MsrmntIdOriginal);
            // A one-row table is a single edit: a deleted row removes the match, an existing match
            // is refreshed, and no match adds a new row. Other tables act only when IsDeleteMsrmnt
            // is set. Removing with no match passes null, which the BindingList leaves as a no-op.
            if (msrmnt.TblMsrmnt.Rows.Count == 1)
            {
                // edited measurement
                if (msrmnt.TblMsrmnt.Rows[0].RowState == DataRowState.Deleted)
                {
                    Msrmnts.Remove(sharedMsrmnts.FirstOrDefault());
                    return;
                }
                else if (sharedMsrmnts.Count() > 0) sharedMsrmnts.First().Update(msrmnt);
                else
                {
                    // added measurement
                    IfcMsrmntRow newMsrmnt = new IfcMsrmntRow(msrmnt);
                    Msrmnts.Add(newMsrmnt);
                }
            }
            else if (msrmnt.IsDeleteMsrmnt)
            {
                Msrmnts.Remove(sharedMsrmnts.FirstOrDefault());
                return;
            }

        }
        public bool HandleNotification(ILVSLib.INotificationMessage message)
        {
            if (message is MeasurementNotificationMessage)
            {
                MeasurementNotificationMessage msg = (message as MeasurementNotificationMessage);
                switch (msg.Code)
                {
                    case MeasurementNotificationCode.Change:
                        Update(msg.Msrmnt as IfcMsrmnt);break;
                }
            }
            // Only Change messages are acted on, but true is returned for every message.
            return true;
        }
    }
}
