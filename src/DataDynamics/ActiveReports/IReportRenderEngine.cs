/*
 * Contract for an engine that is initialized with a parent report and a bounding box, renders
 * pages into given bounds, reports a position, takes execution ids and a record source, and is
 * shut down.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Permissions;

namespace DataDynamics.ActiveReports
{
    internal interface IReportRenderEngine
    {
        bool SE_Initialize(object parentReport, float left, float top, float right, float bottom);
        /// <summary>
        /// Status is passed by ref, so the engine writes its result back into the caller's
        /// variable.
        /// </summary>
        void RenderPage(DataDynamics.ActiveReports.Document.Page newPage, float left, float top, float right, float bottom, uint flags, ref uint status);
        float SE_QueryPos();
        void SE_Shutdown();
        void SE_SetExecID(uint execid, uint execid2);
        void SE_Cleanup(uint execid);

        void SE_SetRecordSource(object rs);
        object SE_GetParams();
    }
}
