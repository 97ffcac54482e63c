using System;
using Xunit;

public class SnapshotTests
{
    [Fact]
    public unsafe void SnapshotsKeepTheImageACopyOfTheDeviceAndTheTime()
    {
        byte[] aImage = { 0xff, 0xd8, 0x01, 0x02 };
        byte[] aDevice = new byte[532];
        aDevice[0] = 7;
        aDevice[531] = 9;
        DateTime frameTime = new DateTime(2024, 2, 29, 23, 59, 58, 765);
        s_QS_Time qsTime;
        Module1.MillisecsToQS_Time((ulong)((frameTime.Ticks - new DateTime(1601, 1, 1).Ticks) / TimeSpan.TicksPerMillisecond), &qsTime);
        fixed (byte* pImage = aImage)
        fixed (byte* pDevice = aDevice)
        {
            BookmarkSnapshot pSnapshot = BookmarkSnapshot.CreateBookmarkSnapshot((uint)aImage.Length, pImage, (s_QS_DeviceInfo*)pDevice, &qsTime);
            aImage[0] = 0;
            aDevice[0] = 0;
            Assert.Equal(new byte[] { 0xff, 0xd8, 0x01, 0x02 }, pSnapshot.ImageBytes);
            Assert.Equal((7, 9), (((byte*)pSnapshot.SnapshotDevice)[0], ((byte*)pSnapshot.SnapshotDevice)[531]));
            Assert.Equal(frameTime, pSnapshot.SnapshotTime);
            pSnapshot.DestroyBookmarkSnapshot();
            Assert.Null(pSnapshot.ImageBytes);
            Assert.True(pSnapshot.SnapshotDevice == null);
            pSnapshot.Dispose();

            BookmarkSnapshot pFromArray = BookmarkSnapshot.CreateBookmarkSnapshot(aImage, (s_QS_DeviceInfo*)pDevice);
            Assert.Same(aImage, pFromArray.ImageBytes);
            Assert.True(pFromArray.SnapshotDevice != (s_QS_DeviceInfo*)pDevice);
            Assert.Null(pFromArray.SnapshotTime);
            pFromArray.DestroyBookmarkSnapshot();
        }
        BookmarkSnapshot pEmpty = BookmarkSnapshot.CreateBookmarkSnapshot();
        Assert.True(pEmpty.ImageBytes == null && pEmpty.SnapshotDevice == null && pEmpty.SnapshotTime == null);
    }

    [Fact]
    public unsafe void NoImageBytesGiveNoImage()
    {
        byte b = 1;
        Assert.Null(BookmarkSnapshot.CreateBookmarkSnapshot(0u, &b, null, null).ImageBytes);
    }
}
