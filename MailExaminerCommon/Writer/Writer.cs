namespace TORTEZA.Writer
{
    using System;
    using TORTEZA.SysMessagingItems;
    using TORTEZA.Writer.SysWriterCommon;

    /// <summary>
    /// A writer of one kind of destination; it reports each item written through its events.
    /// </summary>
    public abstract class IWriter
    {
        public event ExportStatus OnExportSuccess;
        public event ExportStatus OnExportFailure;
        public event ExportDriveFull OnExportDriveFull;

        public abstract bool AddFolder(Folder p_objFolder);
        public abstract bool AddFolderItems(Folder p_objFolder, CreateParams[] p_objCreateParamsItem);
        public abstract bool AddItem(Folder p_objFolder, CreateParams p_objItems);
        public abstract Guid GetWriterID();
        public abstract void Release();

        protected void RaiseOnExportSuccess(ItemInfo p_objItemInfo)
        {
            if (OnExportSuccess != null) OnExportSuccess(p_objItemInfo);
        }

        protected void RaiseOnExportFailure(ItemInfo p_objItemInfo)
        {
            if (OnExportFailure != null) OnExportFailure(p_objItemInfo);
        }

        protected void RaiseOnExportDriveFull()
        {
            if (OnExportDriveFull != null) OnExportDriveFull();
        }
    }

    /// <summary>
    /// Creates the writers of one kind of destination.
    /// </summary>
    public abstract class IWriterFactory
    {
        public abstract IWriter CreateInstance(CreateWriterParams p_objCreateParam);
    }
}
