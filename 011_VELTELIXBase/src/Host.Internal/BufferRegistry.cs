/*
 * Keeps a process-wide table of numbered buffer chains and streams data into and out of them. Each
 * chain is a list of shared-memory sections, and each section is backed by a named file mapping.
 * CreateBuffer assigns the next id, builds a chain that already holds one section, and registers
 * it. FindBuffer looks a chain up by id, and Dispose unregisters the chain and releases its
 * mappings. A writer stream fills only the first section and commits the byte count into that
 * section's header when closed. A reader stream sees data only once every section up to the one
 * whose header clears HasNext reports Full; it then reads their bytes in order as one stream.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Generic;
using VELTELIX.Base;

namespace Host.Internal
{
    internal class BufferRegistry
    {
        /// <summary>
        /// Owns its sections list. nextIndex counts the sections handed out since creation or the
        /// last Rewind. A null list marks a disposed chain, for which Name and NextSection return
        /// null.
        /// </summary>
        public class BufferChain: IDisposable
        {
            private int id;
            private int nextIndex;
            private List<SharedSection> sections = new List<SharedSection>();

            public BufferChain(int chainId)
            {
                id = chainId;
                // Hands out the first section at once, so a new chain has one section and
                // nextIndex 1, and the next NextSection call allocates a second section.
                NextSection();
            }

            public int Id
            {
                get
                {
                    return id;
                }
            }

            public string Name
            {
                get
                {
                    lock (this)
                    {
                        if (sections == null)
                        {
                            return null;
                        }
                        else
                        {
                            return sections[0].Name;
                        }
                    }
                }
            }

            /// <summary>
            /// Forward-only stream that copies bytes straight into a section's data area. length is
            /// both the byte count and the position, and current always points length bytes past
            /// DataPointer.
            /// </summary>
            private class SectionWriter: Stream
            {
                private SharedSection section;
                private int length;
                private nint current;

                public SectionWriter(SharedSection target)
                {
                    this.section = target;
                    this.current = section.DataPointer;
                    this.length = 0;
                }

                public override bool CanRead
                {
                    get
                    {
                        return false;
                    }
                }

                public override bool CanWrite
                {
                    get
                    {
                        return true;
                    }
                }

                public override bool CanSeek
                {
                    get
                    {
                        return false;
                    }
                }

                public override long Length
                {
                    get
                    {
                        return length;
                    }
                }

                public override long Position
                {
                    get
                    {
                        return length;
                    }
                    set
                    {
                        throw new NotSupportedException();
                    }
                }

                public override int Read(byte[] buffer, int offset, int count)
                {
                    throw new NotSupportedException();
                }
                public override long Seek(long offset, SeekOrigin origin)
                {
                    throw new NotSupportedException();
                }
                public override void SetLength(long value)
                {
                    throw new NotSupportedException();
                }
                public override void Write(byte[] buffer, int offset, int count)
                {
                    // A write that would pass Capacity is refused whole and copies nothing. For
                    // example, with Capacity 10 and 8 bytes already written, a 3-byte write throws
                    // while a 2-byte write fills the section.
                    if (count > section.Capacity - length)
                    {
                        throw new NotSupportedException();
                    }
                    Marshal.Copy(buffer, offset, current, count);
                    current = MarshalHelper.OffsetPointer(current, count);
                    length += count;
                }

                /// <summary>
                /// The count is published only here, so the header's Size keeps its old value until
                /// the stream is closed or disposed. Disposing the stream reaches this override
                /// through Stream.Dispose, and each call rewrites the same length.
                /// </summary>
                public override void Close()
                {
                    section.CommitLength(length);
                }
                public override void Flush()
                {
                }
            }

            /// <summary>
            /// Reads a snapshot of the chain's ready sections taken at construction. Sections
            /// written or marked Full later are not seen by this reader.
            /// </summary>
            private class ChainReader: Stream
            {
                private BufferChain owner;
                private SharedSection[] sections;
                private int length;
                private int position;
                private SharedSection currentSection;
                private int sectionIndex;
                private int sectionOffset;
                private byte[] singleByte = new byte[1];

                public ChainReader(BufferChain chain)
                {
                    owner = chain;
                    // Null means some section up to the last was not yet Full. The reader then has
                    // Length 0 and currentSection null, so every Read returns 0.
                    sections = chain.GetReadySections();
                    for (int i = 0; sections != null && i < sections.Length; i++)
                    {
                        // Length is the sum of each section's committed Size; sections of 3 and 5
                        // bytes give 8.
                        length += sections[i].Size;
                    }
                    position = 0;
                    if (sections != null)
                    {
                        currentSection = sections[0];
                    }
                    sectionIndex = 0;
                    sectionOffset = 0;
                }

                public override bool CanRead
                {
                    get
                    {
                        return true;
                    }
                }

                public override bool CanWrite
                {
                    get
                    {
                        return false;
                    }
                }

                public override bool CanSeek
                {
                    get
                    {
                        return false;
                    }
                }

                public override long Length
                {
                    get
                    {
                        return length;
                    }
                }

                public override long Position
                {
                    get
                    {
                        return position;
                    }
                    set
                    {
                        throw new NotSupportedException();
                    }
                }

                public override int Read(byte[] buffer, int offset, int count)
                {
                    int totalRead = 0;
                    // Loops across section boundaries until count is met or the last section is
                    // used up. A return below the requested count therefore means the end of the
                    // data.
                    while (currentSection != null && count > 0)
                    {
                        int available = currentSection.Size - sectionOffset;
                        if (available > 0)
                        {
                            // Example: with sizes 3 and 5, a 6-byte read copies 3 bytes, then
                            // finds 0 available, moves to the second section, copies 3 more and
                            // returns 6.
                            int toCopy = Math.Min(available, count);
                            nint source = MarshalHelper.OffsetPointer(currentSection.DataPointer, sectionOffset);
                            Marshal.Copy(source, buffer, offset, toCopy);
                            count -= toCopy;
                            offset += toCopy;
                            totalRead += toCopy;
                            sectionOffset += toCopy;
                        }
                        else
                        {
                            // An exhausted section advances to the next one. Moving past the last
                            // section sets currentSection to null, which ends this Read and every
                            // later one.
                            sectionIndex++;
                            if (sectionIndex < sections.Length)
                            {
                                currentSection = sections[sectionIndex];
                            }
                            else
                            {
                                currentSection = null;
                            }
                            sectionOffset = 0;
                        }
                    }
                    return totalRead;
                }

                public override int ReadByte()
                {
                    // Reuses one cached array to read a single byte; -1 follows the Stream
                    // convention for end of data.
                    if (Read(singleByte, 0, 1) > 0)
                    {
                        return singleByte[0];
                    }
                    return -1;
                }

                public override long Seek(long offset, SeekOrigin origin)
                {
                    throw new NotSupportedException();
                }
                public override void SetLength(long value)
                {
                    throw new NotSupportedException();
                }
                public override void Write(byte[] buffer, int offset, int count)
                {
                    throw new NotSupportedException();
                }
                public override void Flush()
                {
                }
            }

            /// <summary>
            /// Returns the section at nextIndex and allocates a new default-size section only when
            /// every existing one has been handed out. After Rewind, the existing sections are
            /// reused in order before any new allocation.
            /// </summary>
            public SharedSection NextSection()
            {
                lock (this)
                {
                    if (sections == null)
                    {
                        return null;
                    }

                    SharedSection section = null;
                    if (nextIndex == sections.Count)
                    {
                        section = new SharedSection();
                        // A zero DataPointer means the view could not be mapped. The section is
                        // not added and null is returned, leaving nextIndex unchanged so that a
                        // later call tries again.
                        if (section.DataPointer == IntPtr.Zero)
                        {
                            return null;
                        }
                        sections.Add(section);
                    }
                    section = sections[nextIndex];
                    nextIndex++;
                    return section;
                }
            }

            /// <summary>
            /// Always writes into the first section, whatever NextSection has handed out, so one
            /// writer can store at most that section's Capacity.
            /// </summary>
            public Stream OpenSectionWriter()
            {
                lock (this)
                {
                    return new SectionWriter(sections[0]);
                }
            }

            /// <summary>
            /// The reader captures the ready sections when it is created, so opening it before they
            /// are Full yields an empty stream.
            /// </summary>
            public Stream OpenChainReader()
            {
                return new ChainReader(this);
            }

            /// <summary>
            /// Clears every section's header in shared memory and hands out the first section
            /// again, leaving nextIndex at 1 as after construction. The existing mappings are kept,
            /// not released.
            /// </summary>
            public void Rewind()
            {
                lock (this)
                {
                    nextIndex = 0;

                    foreach (SharedSection section in sections)
                    {
                        section.Reset();
                    }

                    NextSection();
                }
            }

            /// <summary>
            /// Walks the sections in order and re-reads each header from shared memory. The chain
            /// is ready only when every section up to and including the first one with HasNext
            /// false is Full; sections after that one are ignored.
            /// </summary>
            private SharedSection[] GetReadySections()
            {
                lock (this)
                {
                    List<SharedSection> ready = null;
                    for (int i = 0; i < sections.Count; i++)
                    {
                        SharedSection section = sections[i];
                        section.RefreshHeader();
                        if (section.IsFull == false)
                        {
                            // A single unfilled section makes the whole chain not ready, even if
                            // earlier sections are Full.
                            return null;
                        }
                        if (ready == null)
                        {
                            ready = new List<SharedSection>();
                        }
                        ready.Add(section);
                        if (section.HasNext == false)
                        {
                            break;
                        }
                    }
                    if (ready != null)
                    {
                        return ready.ToArray();
                    }
                    return null;
                }
            }

            public void Dispose()
            {
                // Unregisters first, so FindBuffer stops returning the chain while its sections
                // are released. A second Dispose finds sections null and returns.
                RemoveBuffer(this);
                lock (this)
                {
                    if (sections == null)
                    {
                        return;
                    }

                    foreach (SharedSection section in sections)
                    {
                        section.Release();
                    }

                    sections = null;
                }
            }
        }

        /// <summary>
        /// lastId only grows, so ids start at 1 and are not reused within the process. chains maps
        /// each id to its live chain and is guarded by the lock on the BufferRegistry type.
        /// </summary>
        private static int lastId;
        private static Dictionary<int, BufferChain> chains = new Dictionary<int, BufferChain>();

        public static BufferChain CreateBuffer()
        {
            lock (typeof(BufferRegistry))
            {
                int chainId = Interlocked.Increment(ref lastId);
                BufferChain chain = new BufferChain(chainId);
                chains[chainId] = chain;
                return chain;
            }
        }

        public static BufferChain FindBuffer(int chainId)
        {
            lock (typeof(BufferRegistry))
            {
                BufferChain chain = null;
                if (chains.TryGetValue(chainId, out chain) == true)
                {
                    return chain;
                }
            }
            return null;
        }

        private static void RemoveBuffer(BufferChain chain)
        {
            lock (typeof(BufferRegistry))
            {
                chains.Remove(chain.Id);
            }
        }

        /// <summary>
        /// Wraps one named file mapping and its view. With a header, the first bytes of the view
        /// hold a SectionHeader seen by any process that maps the same name, and DataPointer starts
        /// after it. The header field is this object's cached copy; RefreshHeader reloads it, and
        /// CommitLength and Reset write it back.
        /// </summary>
        public class SharedSection
        {
            private string name;
            internal const int DefaultSize = 1024 * 1024 * 10;

            private SafeResourceHandle mappingHandle;
            private SafeDisposableHandle viewHandle;
            private nint dataPointer;
            private bool hasHeader;

            /// <summary>
            /// Explicit layout fixes the shared format: Full at byte 0, HasNext at byte 1 (one byte
            /// each), Capacity at byte 4 and Length2 at byte 8. Marshal.SizeOf gives 12, so the
            /// default 10485760-byte section has Capacity 10485748.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            private struct SectionHeader
            {
                [MarshalAs(UnmanagedType.I1)]
                [FieldOffset(0)]
                public bool Full;
                [MarshalAs(UnmanagedType.I1)]
                [FieldOffset(1)]
                public bool HasNext;
                [FieldOffset(4)]
                public int Capacity;
                [FieldOffset(8)]
                public int Length2;
            }
            private SectionHeader header;

            public SharedSection()
                : this(DefaultSize, true)
            {
            }

            public SharedSection(int size, bool withHeader = true)
            {
                Create(size, withHeader, null);
            }

            /// <summary>
            /// Opens an existing mapping by name without a header. As a result IsFull is true and
            /// HasNext is false, and RefreshHeader, CommitLength and Reset throw.
            /// </summary>
            public SharedSection(string mappingName)
            {
                Create(0, false, mappingName);
            }

            private void Create(int size, bool withHeader, string mappingName)
            {
                ThreadSecurityScope.RunImpersonated(
                    delegate
                    {
                        CreateMapping(size, withHeader, mappingName);
                    });
            }

            private void CreateMapping(int size, bool withHeader, string mappingName)
            {
                // A null mappingName means creating a new mapping under a generated temp name. A
                // given name means opening an existing mapping, in which case size is not passed
                // to the native call.
                this.name = mappingName;
                if (this.name == null)
                {
                    name = IpcNaming.GetTempName();
                }

                SecurityDescriptor.SecurityAttributes attributes = default(SecurityDescriptor.SecurityAttributes);
                SecurityDescriptor.InitializeAttributes(ref attributes);

                nint mapping = NativeMethods.InvalidHandleValue;
                if (mappingName == null)
                {
                    mapping = NativeMethods.CreateFileMapping(NativeMethods.InvalidHandleValue, ref attributes, NativeMethods.PageProtection.ReadWrite, 0, (uint)size, this.name);
                }
                else
                {
                    mapping = NativeMethods.OpenFileMapping(NativeMethods.FileMapAccess.Read | NativeMethods.FileMapAccess.Write, false, this.name);
                }
                // Only a failed create or open throws, carrying the last Win32 error. A failed
                // MapViewOfFile leaves viewHandle null and DataPointer zero, which NextSection
                // checks.
                if (mapping != IntPtr.Zero)
                {
                    mappingHandle = new SafeResourceHandle(mapping, true);
                    // A byte count of zero makes MapViewOfFile map the whole mapping object.
                    nint view = NativeMethods.MapViewOfFile(mapping, NativeMethods.FileMapAccess.Read | NativeMethods.FileMapAccess.Write, 0, 0, UIntPtr.Zero);
                    if (view != IntPtr.Zero)
                    {
                        viewHandle = new SafeDisposableHandle(view, true);
                        if (withHeader == false)
                        {
                            dataPointer = view;
                            header.Length2 = size;
                        }
                        else
                        {
                            // The header is written into the view before the data area is exposed,
                            // with Full and HasNext false and Length2 0. Capacity is the mapping
                            // size minus the header size.
                            int headerSize = Marshal.SizeOf(typeof(SectionHeader));
                            header.Capacity = size - headerSize;
                            Marshal.StructureToPtr(header, view, false);
                            this.dataPointer = MarshalHelper.OffsetPointer(view, headerSize);
                            hasHeader = true;
                        }
                    }
                }
                else
                {
                    int error = Marshal.GetLastWin32Error();
                    throw new Win32Exception(error);
                }
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
            }

            public nint DataPointer
            {
                get
                {
                    return dataPointer;
                }
            }

            public bool IsFull
            {
                get
                {
                    // Sections without a header always count as Full and never as HasNext.
                    return this.hasHeader == false || header.Full;
                }
            }

            public bool HasNext
            {
                get
                {
                    return this.hasHeader == true && header.HasNext;
                }
            }

            public int Size
            {
                get
                {
                    return header.Length2;
                }
            }

            public int Capacity
            {
                get
                {
                    return header.Capacity;
                }
            }

            /// <summary>
            /// Copies the header from shared memory into the cached copy after a full memory
            /// barrier. When Full is seen, it reads the header once more, so Length2 and HasNext
            /// come from a read taken after Full was observed.
            /// </summary>
            public void RefreshHeader()
            {
                if (this.hasHeader == false)
                {
                    throw new System.InvalidOperationException();
                }
                Thread.MemoryBarrier();
                this.header = MarshalHelper.ReadStructAt<SectionHeader>(viewHandle.DangerousGetHandle());
                if (header.Full == true)
                {
                    this.header = MarshalHelper.ReadStructAt<SectionHeader>(viewHandle.DangerousGetHandle());
                }
            }

            /// <summary>
            /// Writes the whole cached header, not only Length2, so Full and HasNext go back to
            /// shared memory with whatever values this object last held.
            /// </summary>
            public void CommitLength(int length)
            {
                if (this.hasHeader == false)
                {
                    throw new System.InvalidOperationException();
                }
                this.header.Length2 = length;
                Marshal.StructureToPtr(header, viewHandle.DangerousGetHandle(), false);
                Thread.MemoryBarrier();
            }

            /// <summary>
            /// Reset to indicate not ready
            /// </summary>
            public void Reset()
            {
                if (this.hasHeader == false)
                {
                    throw new System.InvalidOperationException();
                }
                // After this, GetReadySections returns null for the chain until Full is set in
                // this header again.
                this.header.Length2 = 0;
                this.header.HasNext = false;
                this.header.Full = false;
                Marshal.StructureToPtr(header, viewHandle.DangerousGetHandle(), false);
                Thread.MemoryBarrier();
            }

            /// <summary>
            /// Closes the view before the mapping behind it and nulls both handles, so repeated
            /// calls do nothing.
            /// </summary>
            public void Release()
            {
                if (this.viewHandle != null)
                {
                    this.viewHandle.Close();
                    this.viewHandle = null;
                }

                if (this.mappingHandle != null)
                {
                    this.mappingHandle.Close();
                    this.mappingHandle = null;
                }
            }
        }
    }
}
