/*
 * Computes an HMAC with a named digest algorithm. The constructor derives inner and outer keyed
 * pads. Append feeds message bytes into the inner digest, adding the inner pad first on the first
 * call for a message. Finish hashes the outer pad plus the inner result, then resets for the next
 * message. The ComputeHash overloads wrap Append and Finish, and Dispose releases both digests and
 * zeroes the pads.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal class MessageAuthenticator : IDisposable {
        private readonly int blockSize;
        private readonly DigestEngine innerDigest;
        private readonly DigestEngine outerDigest;
        private readonly byte[] innerPad;
        private readonly byte[] outerPad;
        private bool innerStarted;

        internal MessageAuthenticator(byte[] key, string algorithmName) {
            this.innerDigest = DigestEngine.Create(algorithmName);
            this.outerDigest = DigestEngine.Create(algorithmName);
            blockSize = this.innerDigest.GetBlockSize();
            this.innerPad = new byte[blockSize];
            this.outerPad = new byte[blockSize];
            // A key longer than one block is replaced by its digest, so a 100-byte key with a
            // 64-byte block shrinks to digest length.
            if (key.Length > blockSize) {
                key = this.innerDigest.ComputeHash(key);
            }

            for (int i = 0; i < blockSize; i++) {
                this.innerPad[i] = 54;
                this.outerPad[i] = 92;
                // Positions past the key keep the bare pad bytes, which is the same as padding a
                // short key with zeros.
                if (i < key.Length) {
                    this.innerPad[i] = (byte) (54 ^ key[i]);
                    this.outerPad[i] = (byte) (92 ^ key[i]);
                }
            }
        }

        internal void Append(byte[] data, int count) {
            // The flag adds the pad prefix only once per message, so several Append calls extend
            // the same inner hash.
            if (!this.innerStarted) {
                this.innerDigest.Reset();
                this.innerDigest.Update(this.innerPad, blockSize);
                this.innerStarted = true;
            }

            this.innerDigest.Update(data, count);
        }

        internal byte[] Finish() {
            // Finishing with no prior Append still hashes the inner pad, giving the MAC of an
            // empty message.
            if (!this.innerStarted) {
                this.innerDigest.Reset();
                this.innerDigest.Update(this.innerPad, blockSize);
                this.innerStarted = true;
            }

            byte[] innerHash = this.innerDigest.Finish();
            this.outerDigest.Reset();
            this.outerDigest.Update(this.outerPad, blockSize);
            this.outerDigest.Update(innerHash, innerHash.Length);
            byte[] result = this.outerDigest.Finish();
            // Clearing the flag makes the next Append begin a fresh message.
            this.innerStarted = false;
            return result;
        }

        internal byte[] ComputeHash(byte[] data) {
            this.Append(data, data.Length);
            return this.Finish();
        }

        internal byte[] ComputeHash(Stream stream) {
            // Only the bytes from the current position to the end are hashed, which needs a stream
            // that reports Length; the buffer is capped at 16384 bytes.
            long remaining = stream.Length - stream.Position;
            byte[] buffer = new byte[Math.Min(remaining, 16384L)];
            while (remaining != 0L) {
                int read = stream.Read(buffer, 0, (int) Math.Min(remaining, (long) buffer.Length));
                this.Append(buffer, read);
                remaining -= read;
            }

            return this.Finish();
        }

        public void Dispose() {
            this.innerDigest.Dispose();
            this.outerDigest.Dispose();
            Array.Clear(this.innerPad, 0, this.innerPad.Length);
            Array.Clear(this.outerPad, 0, this.outerPad.Length);
        }
}
