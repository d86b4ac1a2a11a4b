using System;

namespace ALVORIA.CrmDataProvider.Graphics
{
    /// <summary>
    /// Struct for representing the header data of a chunk.
    /// </summary>
    public struct ChunkHeader
    {
        private readonly long offset;
        private readonly int length;
        private readonly string chunkName;

        /// <summary>
        /// Initialises a new instance of the <see cref="ChunkHeader"/> struct.
        /// </summary>
        /// <param name="position">The chunk position.</param>
        /// <param name="length">The length.</param>
        /// <param name="name">The name.</param>
        public ChunkHeader(long position, int length, string name)
        {
            // Only negative lengths are rejected; zero is allowed. The name is not checked, so
            // IsCritical, IsPublic and IsSafeToCopy need a name of at least four characters and
            // throw otherwise.
            if (length < 0)
            {
                throw new ArgumentException(
                    string.Format("Chunk length cannot be negative, found {0} at file position {1}.", length, position));
            }

            // Fields are readonly, so a header never changes after construction;
            // default(ChunkHeader) has a null name.
            this.offset = position;
            this.length = length;
            this.chunkName = name;
        }

        /// <summary>
        /// Gets the position in the file of the start of the chunk.
        /// </summary>
        public long Position => this.offset;

        /// <summary>
        /// Gets the length of the chunk.
        /// </summary>
        public int Length => this.length;

        /// <summary>
        /// Gets the name of the chunk.
        /// </summary>
        public string Name => this.chunkName;

        /// <summary>
        /// Gets a value indicating whether the chunk is critical to the integrity of the image.
        /// </summary>
        public bool IsCritical => char.IsUpper(this.Name[0]);

        /// <summary>
        /// Gets a value indicating whether the chunk is public.
        /// </summary>
        public bool IsPublic => char.IsUpper(this.Name[1]);

        /// <summary>
        /// Gets a value indicating whether the chunk is safe to copy.
        /// </summary>
        public bool IsSafeToCopy => char.IsLower(this.Name[3]);

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// Returns a string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // A null name is formatted as an empty string here rather than throwing.
            return string.Format("{0} at {1} of length {2}", this.Name, this.Position, this.Length);
        }
    }
}
