/*
 * Sets up a host project with its model built and exposes the resulting model, and records
 * notifications for tests to inspect afterward.
 */
using System;
using System.Collections.Generic;
using evtaNor;
using Example;
using Host;
using ILVSLib;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Sample
    {
        public static HostProject Start(out IfcModel model)
        {
            HostProject proj = Program.Start();
            Program.BuildModel(proj, Program.ModelId);
            // The model is read only after BuildModel has run on the project.
            model = MsrmntsIfcIntfc.IfcModel(proj);
            return proj;
        }
    }

    class Recorder : INotificationClient
    {
        public List<INotificationMessage> Messages = new List<INotificationMessage>();

        /// <summary>
        /// Each Recorder gets its own random client id unless one is assigned.
        /// </summary>
        public Guid NtfctnClientId { get; set; } = Guid.NewGuid();
        public Guid NtfctnGroupId { get; set; }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.Mechanical; } }

        public bool HandleNotification(INotificationMessage message)
        {
            // Messages are kept in arrival order, and every message is reported as handled.
            Messages.Add(message);
            return true;
        }
    }
}
