/*
 * CodecData keeps a codec's FourCC and a pinned byte buffer. The buffer starts with four 32-bit
 * integers: keyframe interval at offset 0, quality at 4, bytes per second at 8 and parameter size
 * at 12. Codec-specific parameters follow at offset 16. The string form is the four FourCC
 * characters followed by two hex digits per buffer byte, and setting it replaces and re-pins the
 * buffer. GetCompressOptions copies the header into an AVICOMPRESSOPTIONS whose lpParms points
 * into that pinned buffer, so the instance must stay alive and undisposed while those options are
 * used.
 */
using System;
using System.Runtime.InteropServices;
using AviFile;

namespace lanleDex.Playback.Viewer {
    
	// This class is used to pass the codec data to the VideoGeneration class
	// so it will pass the data directly to the AVICOMPRESSOPTIONS struct without
	// worrying about the internal format of the struct and integer endians.
	internal class CodecData : IDisposable {
        
		public CodecData() : this(String.Empty) {
            System.Console.WriteLine("CodecData");
        }
        

        /// <summary>
        /// Initializes a new instance of the CodecData class.
        /// </summary>
        /// <param name="codecString">A string that encodes the codec handle, quality,
        /// keyframe frequency, and other data in hexadecimal format.</param>
        public CodecData(string codecString) {
            this.CodecString = codecString;
            System.Console.WriteLine("CodecData - codec string");
        }

		public string CodecString {
			get {
				// Only the shared FourCC.Empty instance matches, because the check is by
				// reference; a separately built zero code still serializes.
				if(object.ReferenceEquals(this.fcc, FourCC.Empty)) return string.Empty;

				// For example, code "divx" with bytes 05 00 gives "divx0500", two uppercase hex
				// digits per byte.
				System.Text.StringBuilder sb = new System.Text.StringBuilder(this.data.Length * 2);
				for(int iCount = 0; iCount < this.data.Length; iCount++) {
					sb.Append(this.data[iCount].ToString("X2"));
				}

				return this.fcc.ToString() + sb.ToString();
			}
			set {
				// The old pin is released before the array is replaced, so the discarded buffer is
				// not left pinned.
				if(this.dataPin.IsAllocated) {
					this.dataPin.Free();
				}

				// An empty string resets to a zeroed 16-byte header, which is still large enough
				// for the Quality and DataSize accessors.
				if(value == string.Empty) {
					this.fcc = FourCC.Empty;
					this.data = new byte[0x10];
					this.dataPin = GCHandle.Alloc(this.data, GCHandleType.Pinned);
					return;
				}

				fcc = new FourCC(value.Substring(0, 4));
				// Characters after the first four are hex pairs, so a 44-character string gives
				// (44-4)/2 = 20 bytes. A string shorter than four characters throws from
				// Substring.
				data = new byte[(value.Length - 4) / 2];
				this.dataPin = GCHandle.Alloc(this.data, GCHandleType.Pinned);

				for(int iCount = 0; iCount < data.Length; iCount++) {
					data[iCount] = byte.Parse(value.Substring(iCount * 2 + 4, 2), System.Globalization.NumberStyles.HexNumber);
				}
			}
		}

		public FourCC FccHandler {
			get { return this.fcc; }
			set { this.fcc = value; }
		}

		public int Quality {
			// Quality reads bytes 4–7 of the pinned buffer in native byte order.
			get { return Marshal.ReadInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 4)); }
			set { Marshal.WriteInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 4), value); }
		}

		public int DataSize {
			get { return Marshal.ReadInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 12)); }
			set { 
				if(this.dataPin.IsAllocated) {
					this.dataPin.Free();
				}

				// The new buffer is 16 + value bytes, and only the first 12 header bytes are
				// copied. The parameter area starts zeroed; for example, a value of 8 gives a
				// 24-byte buffer with parameters at 16–23.
				byte[] oldData = this.data;
				this.data = new byte[0x10 + value];
				this.dataPin = GCHandle.Alloc(this.data, GCHandleType.Pinned);
				Array.Copy(oldData, 0, this.data, 0, 12);
				Marshal.WriteInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 12), value);
			}
		}

		public IntPtr DataPointer {
			// This is the same address that GetCompressOptions passes as lpParms. A caller may
			// write DataSize bytes there.
			get { return Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 16); }
		}

		public Avi.AVICOMPRESSOPTIONS GetCompressOptions() {
			Avi.AVICOMPRESSOPTIONS avicompressoptions = new Avi.AVICOMPRESSOPTIONS();
            System.Console.WriteLine("Get Compress Options");
            
			// Without a codec, fccHandler keeps its initial zero, and VideoGeneration uses that to
			// add an uncompressed stream.
			if(object.ReferenceEquals(this.fcc, FourCC.Empty)) {
				avicompressoptions.dwKeyFrameEvery = 5;
				avicompressoptions.dwQuality = 7500;
				avicompressoptions.dwBytesPerSecond = 0;
				avicompressoptions.dwFlags = 0;
				avicompressoptions.lpFormat = IntPtr.Zero;
				avicompressoptions.cbFormat = 0;
				avicompressoptions.lpParms = IntPtr.Zero;
				avicompressoptions.cbParms = 0;
			} else {
				avicompressoptions.fccType = FourCC.streamtypeVIDEO;
				avicompressoptions.fccHandler = fcc;
				avicompressoptions.dwKeyFrameEvery = (uint)Marshal.ReadInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 0));
				avicompressoptions.dwQuality = (uint)Marshal.ReadInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 4));
				avicompressoptions.dwBytesPerSecond = (uint)Marshal.ReadInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 8));
				avicompressoptions.cbParms = (uint)Marshal.ReadInt32(Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 12));
				// This pointer stays valid only until Dispose or until a CodecString or DataSize
				// set replaces the buffer.
				avicompressoptions.lpParms = Marshal.UnsafeAddrOfPinnedArrayElement(this.data, 16);
				avicompressoptions.lpFormat = IntPtr.Zero;
				avicompressoptions.cbFormat = 0;
				avicompressoptions.dwInterleaveEvery = 0;
				avicompressoptions.dwFlags = 0;
				avicompressoptions.dwBytesPerSecond = 0;
			}

			return avicompressoptions;
		}

		/// <summary>
		/// After this, addresses taken from DataPointer or GetCompressOptions must not be used.
		/// </summary>
		public void Dispose() {
			if(this.dataPin.IsAllocated) {
				this.dataPin.Free();
			}
		}

		private GCHandle dataPin = new GCHandle();
		private FourCC fcc = FourCC.Empty;
		private byte[] data = new byte[0] ;
    }

	
	internal class FourCC {
        /// <summary>
        /// CodecData compares against this exact instance.
        /// </summary>
        public static readonly FourCC Empty = new FourCC(0);
        public static readonly FourCC DIVX = new FourCC("divx");
        public static readonly FourCC streamtypeVIDEO = new FourCC("vids");
        public static readonly FourCC streamtypeAUDIO = new FourCC("auds");
        public static readonly FourCC streamtypeMIDI = new FourCC("mids");
        public static readonly FourCC streamtypeTEXT = new FourCC("txts");
        public static readonly FourCC ICTYPE_VIDEO = new FourCC("vidc");
        public static readonly FourCC ICTYPE_AUDIO = new FourCC("audc");


        public FourCC(string fccString) {
            if (fccString.Length != 4) throw new ArgumentException("The FourCC string has to be 4 characters long.", "fccString");

            // mmioStringToFOURCC with flags 0 packs the characters unchanged, first character in
            // the low byte, as the char constructor does.
            this.fccHandler = (uint)Avi.mmioStringToFOURCC(fccString, 0);
        }

        public FourCC(char ch0, char ch1, char ch2, char ch3) {
            // For example, 'v','i','d','s' become 0x73646976.
            this.fccHandler =
                ((uint)(byte)ch0 | ((uint)(byte)ch1 << 8) | ((uint)(byte)ch2 << 16) | ((uint)(byte)ch3 << 24));
        }

        public FourCC(int fccHandler) : this((uint)fccHandler) { }
        /// <summary>
        /// Initializes a new instance of the FourCC class with a FourCC handle.
        /// </summary>
        /// <param name="fccHandler">A FourCC handle.</param>
        public FourCC(UInt32 fccHandler) {
            this.fccHandler = fccHandler;
        }

        private UInt32 fccHandler;

        public uint Value {
            get { return this.fccHandler; }
        }

        public override string ToString() {
            // This reverses the packing, low byte first, so "vids" round-trips.
            return new string(new char[4] {
                                              (char)(this.fccHandler & 0xFF),
                                              (char)((this.fccHandler & 0xFF00) >> 8),
                                              (char)((this.fccHandler & 0xFF0000) >> 16),
                                              (char)((this.fccHandler & 0xFF000000) >> 24),
                                          });
        }
        public override bool Equals(object obj) {
            // Equality compares the 32-bit code, so two instances built from the same characters
            // are equal.
            return this.fccHandler == ((FourCC)obj).fccHandler;
        }
        public override int GetHashCode() {
            return (int)this.fccHandler;
        }

        /// <summary>
        /// This lets a FourCC be assigned to the fccHandler field of AVICOMPRESSOPTIONS.
        /// </summary>
        public static implicit operator UInt32(FourCC fourCC) {
            return fourCC.Value;
        }

        public static implicit operator string(FourCC fourCC) {
            return fourCC.ToString();
        }
    }
}
