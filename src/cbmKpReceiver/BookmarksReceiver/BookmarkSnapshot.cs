/*
 * Holds one bookmark image with the device info and frame time it came with, built through the
 * three CreateBookmarkSnapshot factories that wrap the private constructors. Device info is copied
 * into a block from Module1.QSSYS_AllocBasic, which Dispose or DestroyBookmarkSnapshot returns
 * through QSSYS_FreeBasic, so each snapshot must be disposed once it is no longer used.
 */
using System;


public class BookmarkSnapshot : IDisposable
{
    /// <summary>
    /// Byte count both allocated and copied for every device info block.
    /// </summary>
    private const uint DeviceInfoSize = 532;

    private unsafe s_QS_DeviceInfo* m_pDeviceInfo;
    private byte[] m_aImageBytes;
    private System.ValueType m_FrameTime;

    static public unsafe BookmarkSnapshot CreateBookmarkSnapshot(uint nImageBytesCount, byte* aImageBytes, s_QS_DeviceInfo* pDeviceInfo,
                                                  s_QS_Time* pTime)
    {
        BookmarkSnapshot pSnapshot = new BookmarkSnapshot(nImageBytesCount, aImageBytes, pDeviceInfo, pTime);
        return pSnapshot;
    }

    static public unsafe BookmarkSnapshot CreateBookmarkSnapshot(byte[] aImageBytes, s_QS_DeviceInfo* pDeviceInfo)
    {
        BookmarkSnapshot pSnapshot = new BookmarkSnapshot(aImageBytes, pDeviceInfo);
        return pSnapshot;
    }

    static public BookmarkSnapshot CreateBookmarkSnapshot()
    {
        BookmarkSnapshot pSnapshot = new BookmarkSnapshot();
        return pSnapshot;
    }

    public void DestroyBookmarkSnapshot()
    {
        IDisposable pSnapshot = this;
        if (pSnapshot != null)
            pSnapshot.Dispose();
    }

    
    public byte[] ImageBytes
    {
        get { return m_aImageBytes; }
    }

    /// <summary>
    /// Points into the snapshot's own block, so it is valid only until the snapshot is disposed.
    /// </summary>
    public unsafe s_QS_DeviceInfo* SnapshotDevice
    {
        get { return m_pDeviceInfo; }
    }

    public System.ValueType SnapshotTime
    {
        get { return m_FrameTime; }
    }


    private unsafe BookmarkSnapshot(uint nImageBytesCount, byte* aImageBytes, s_QS_DeviceInfo* pDeviceInfo,
                             s_QS_Time* pTime)
    {
        m_pDeviceInfo = null;
        m_aImageBytes = null;

        // A null pointer or a zero count leaves ImageBytes null; the count is cast to int for
        // Marshal.Copy.
        if (aImageBytes != null && nImageBytesCount > 0)
        {
            m_aImageBytes = new byte[nImageBytesCount];
            IntPtr pBinaryArrayPtr = new IntPtr(aImageBytes);

            System.Runtime.InteropServices.Marshal.Copy(pBinaryArrayPtr, m_aImageBytes, 0, (int)nImageBytesCount);
        }
        
        if (pDeviceInfo != null)
        {
            m_pDeviceInfo = (s_QS_DeviceInfo*)Module1.QSSYS_AllocBasic(DeviceInfoSize);
            // If the allocation returns null, SnapshotDevice stays null and nothing is copied.
            if (m_pDeviceInfo != null)
            {
                Module1.CopyMemory(m_pDeviceInfo, pDeviceInfo, DeviceInfoSize);
            }
        }

        if (pTime != null)
        {
            // Without a time, SnapshotTime stays null.
            m_FrameTime = Module1.ConvertQsTimeToDateTime(pTime);
        }
    }

    private unsafe BookmarkSnapshot(byte[] aImageBytes, s_QS_DeviceInfo* pDeviceInfo)
    {
        m_pDeviceInfo = null;
        m_aImageBytes = null;
        m_FrameTime = null;

        if (aImageBytes != null)
        {
            // Keeps the caller's array itself, so later changes by the caller show through
            // ImageBytes; SnapshotTime is always null for this constructor.
            m_aImageBytes = aImageBytes;
        }

        if (pDeviceInfo != null)
        {
            m_pDeviceInfo = (s_QS_DeviceInfo*)Module1.QSSYS_AllocBasic(DeviceInfoSize);
            if (m_pDeviceInfo != null)
            {
                Module1.CopyMemory(m_pDeviceInfo, pDeviceInfo, DeviceInfoSize);
            }
        }
    }

    private unsafe BookmarkSnapshot()
    {
        m_pDeviceInfo = null;
        m_aImageBytes = null;
        m_FrameTime = null;
    }

    private unsafe void FreeDynamicMemory()
    {
        if (m_pDeviceInfo != null)
        {
            Module1.QSSYS_FreeBasic(m_pDeviceInfo);
            // Cleared so a second Dispose does not free the block again.
            m_pDeviceInfo = null;
        }

        m_aImageBytes = null;
    }
    
    


    #region IDisposable Members

    protected virtual void Dispose(bool disposing)
    {
        // Dispose(false) releases nothing.
        if (disposing)
            FreeDynamicMemory();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    


    #endregion
}
