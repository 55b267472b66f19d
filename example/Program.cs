// One short example that joins the library's parts: a document shown in the document view with the
// pen panel beside it, and a marker on the controller stand-in that marks the document.
using System;
using System.Drawing;
using System.Windows.Forms;
using JczMath;
using LanveVio;

static class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();

        // Three entities with ids 0, 1 and 2 are added to the manager before either control is
        // given it, so the view and panel start out with a filled document.
        JczEntMgr entMgr = new JczEntMgr(0);
        entMgr.CreateRect(0, new Pt2d(-20, -10), new Pt2d(20, 10), false, false, "");
        entMgr.CreateCircle(1, new Pt2d(0, 0), new Pt2d(8, 0), false, false, "");
        entMgr.CreateLines(2, new[] { new Pt2d(-30, -20), new Pt2d(30, 20) }, false, false, "");

        // One manager instance is shared: both controls are handed the same entMgr, and the view
        // is then linked to the pen panel.
        LorroviaWndControl view = new LorroviaWndControl { Dock = DockStyle.Fill };
        LorroviaPenParamCtrl penPanel = new LorroviaPenParamCtrl { Dock = DockStyle.Right, Width = 260 };
        view.EntMgr = entMgr;
        penPanel.EntMgr = entMgr;
        view.PenParamCtrl = penPanel;

        EzdMarker marker = new EzdMarker(0);
        Label status = new Label { Dock = DockStyle.Bottom, Height = 24 };
        Button mark = new Button { Dock = DockStyle.Top, Text = "Mark" };
        mark.Click += (s, e) =>
        {
            string strErr = "";
            int nTimeMs = 0;
            // The && means GetLastMarkTime runs only after MarkEntity returned true; when either
            // call fails, strErr, filled through ref, is the text shown instead of the time.
            if (marker.MarkEntity(entMgr.ID, (JczEz3Base.Ez3Kernel.E3_ID)0, false, false, false, 0, 1, ref strErr)
                && marker.GetLastMarkTime(ref nTimeMs, ref strErr))
                status.Text = "Making time: " + nTimeMs + " ms";
            else
                status.Text = strErr;
        };

        Form form = new Form { Text = "LanveVio example", Size = new Size(900, 600) };
        // The Fill view is added first so WinForms docks the right, top and bottom controls ahead
        // of it, leaving the view only the remaining space.
        form.Controls.Add(view);
        form.Controls.Add(penPanel);
        form.Controls.Add(mark);
        form.Controls.Add(status);
        // Shown fires once the form is first displayed, so the view already has its docked size
        // when its window centre and size are set.
        form.Shown += (s, e) =>
        {
            view.SetLogWndCenAndSize(0, 0, 80, 60);
            view.ForceDrawBackground();
        };
        // The marker is released only when the form closes, so every Mark click before then can
        // still use it.
        form.FormClosed += (s, e) => marker.Dispose();
        Application.Run(form);
    }
}
