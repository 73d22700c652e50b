using System.Runtime.InteropServices;
using BELSAZA;
using Xunit;

namespace Enterprise.Tests
{
    public class Part012Tests
    {
        [Fact]
        public void VersieRecordMarshalsRoundTrip()
        {
            var record = new TVersieRecord();
            int size = Marshal.SizeOf(typeof(TVersieRecord));
            System.IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(record, buffer, false);
                Assert.Equal(record, (TVersieRecord)Marshal.PtrToStructure(buffer, typeof(TVersieRecord)));
            }
            finally { Marshal.FreeHGlobal(buffer); }
        }
    }
}
