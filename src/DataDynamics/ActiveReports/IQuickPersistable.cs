/*
 * Binary save and load pair on a writer and a reader, with no version argument.
 */
using System.IO;
using MivoVia;

namespace DataDynamics.ActiveReports
{
    internal interface IQuickPersistable
    {
        void QuickSave(BinaryWriter writer);
        void QuickLoad(BinaryReader reader);
    }
}
