/*
 * Keeps a running counter in a four-byte "GameInfo" file inside a storage container. GetId clears
 * the _loaded flag, passes LoadData to StorageContainerIO.UseStorageContainer, and waits until
 * LoadData sets the flag. LoadData reads the stored value, or uses 1 when the file is absent, and
 * writes that value plus one back. Successive calls therefore return 1, 2, 3 and so on.
 */
using System;
using System.IO;
using Prilerel.IO;

namespace SpaceMiner
{
    public class GameIO
    {
        private static uint _id;
        private static bool _loaded;

        public static uint GetId()
        {
            // The flag is reset first so the loop below waits for this call's load and not an
            // earlier one.
            _loaded = false;
            StorageContainerIO.UseStorageContainer(LoadData, null);
            do
            {

            } while (!_loaded);

            return _id;
        }

        /// <summary>
        /// Loads game data in parallel with any
        /// other container callback.
        /// </summary>
        /// <param name="sc">Shared storage container</param>
        /// <param name="o">Nothing passed in</param>
        private static bool LoadData(StorageContainerIO sc, object o)
        {
            try
            {
                // If the file is missing or cannot be read, the value stays at 1.
                _id = 1;

                bool fileExists = sc.CheckFileExists("GameInfo");
                if (fileExists)
                {
                    byte[] data = new byte[4];
                    using (Stream fs = sc.SC.OpenFile("GameInfo", FileMode.Open))
                    {
                        fs.Read(data, 0, 4);
                        _id = BitConverter.ToUInt32(data, 0);
                    }
                }

                using (Stream fs = sc.SC.OpenFile("GameInfo", FileMode.OpenOrCreate))
                {
                    // For example, if the file holds 5, GetId returns 5 and the file now holds 6.
                    // In the default unchecked context, uint.MaxValue + 1 wraps to 0.
                    fs.Write(BitConverter.GetBytes(_id + 1), 0, 4);
                }

                if (!fileExists)
                {
                    sc.AddFile("GameInfo");
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // This runs in finally, so GetId's wait ends even when an exception is swallowed
                // above.
                _loaded = true;
            }

            return true;
        }

    }
}
