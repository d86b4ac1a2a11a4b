namespace ALVORIA.CrmDataProvider.Graphics
{
    /// <summary>
    /// The struct representing a single pixel in a <see cref="PNGImage"/>.
    /// </summary>
    public struct Pixel
    {
        /// <summary>
        /// Fields are readonly; default(Pixel) is transparent black with the grayscale flag false.
        /// </summary>
        private readonly byte r, g, b, a;
        /// <summary>
        /// The grayscale flag takes part in equality and hashing, so Pixel(128) and Pixel(128, 128,
        /// 128) are not equal although every channel matches.
        /// </summary>
        private readonly bool grayscale;

        /// <summary>
        /// Initialises a new instance of the <see cref="Pixel"/> struct.
        /// </summary>
        /// <param name="r">The red component.</param>
        /// <param name="g">The green component.</param>
        /// <param name="b">The blue component.</param>
        /// <param name="a">The alpha component.</param>
        /// <param name="isGrayscale">Whether the pixel is a grayscale.</param>
        public Pixel(byte r, byte g, byte b, byte a, bool isGrayscale)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
            this.grayscale = isGrayscale;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="Pixel"/> struct.
        /// </summary>
        /// <param name="r">The red component.</param>
        /// <param name="g">The green component.</param>
        /// <param name="b">The blue component.</param>
        public Pixel(byte r, byte g, byte b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            // This constructor is always fully opaque and never marked grayscale.
            this.a = 255;
            this.grayscale = false;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="Pixel"/> struct.
        /// </summary>
        /// <param name="grayscale">The grayscale value.</param>
        public Pixel(byte grayscale)
        {
            // The single value fills all three channels, so R, G and B always read the same.
            this.r = grayscale;
            this.g = grayscale;
            this.b = grayscale;
            this.a = 255;
            this.grayscale = true;
        }

        /// <summary>
        /// Gets the red component of the <see cref="Pixel"/>.
        /// </summary>
        public byte R => this.r;

        /// <summary>
        /// Gets the green component of the <see cref="Pixel"/>.
        /// </summary>
        public byte G => this.g;

        /// <summary>
        /// Gets the blue component of the <see cref="Pixel"/>.
        /// </summary>
        public byte B => this.b;

        /// <summary>
        /// Gets the alpha (opacity) component of the <see cref="Pixel"/>.
        /// </summary>
        public byte A => this.a;

        /// <summary>
        /// Gets a value indicating whether the pixel is a grayscale color.
        /// </summary>
        public bool IsGrayscale => this.grayscale;

        /// <summary>
        /// Indicates whether this <see cref="Pixel"/> is equal to another pixel.
        /// </summary>
        /// <param name="obj">The pixel to compare.</param>
        /// <returns>True if the <see cref="Pixel"/> instances are equal; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Only a boxed Pixel can match; null or any other type gives false.
            if (obj is Pixel)
            {
                var other = (Pixel)obj;

                if (this.IsGrayscale == other.IsGrayscale &&
                    this.A == other.A &&
                    this.R == other.R &&
                    this.G == other.G &&
                    this.B == other.B)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Indicates whether this <see cref="Pixel"/> is equal to another pixel.
        /// </summary>
        /// <param name="other">The pixel to compare.</param>
        /// <returns>True if the <see cref="Pixel"/> instances are equal; otherwise, false.</returns>
        public bool Equals(Pixel other)
        {
            // Same fields as Equals(object), compared without boxing.
            if (this.R == other.R &&
                this.G == other.G &&
                this.B == other.B &&
                this.A == other.A &&
                this.IsGrayscale == other.IsGrayscale)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Overflow in the multiplications wraps instead of throwing. Every field compared by
            // Equals is mixed in, so equal pixels always hash alike; the repeated multiply keeps
            // field order significant.
            unchecked
            {
                int hashCode = this.R.GetHashCode();
                hashCode = (hashCode * 397) ^ this.G.GetHashCode();
                hashCode = (hashCode * 397) ^ this.B.GetHashCode();
                hashCode = (hashCode * 397) ^ this.A.GetHashCode();
                hashCode = (hashCode * 397) ^ this.IsGrayscale.GetHashCode();

                return hashCode;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// Returns a string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // The grayscale flag is not printed, so Pixel(128) and Pixel(128, 128, 128) show the
            // same text while being unequal.
            return string.Format("R: {0}, G: {1}, B: {2}, A: {3}", this.R, this.G, this.B, this.A);
        }
    }
}
