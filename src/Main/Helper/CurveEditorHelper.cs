/*
 * Reads a binary curve file made of one leading boolean byte followed by four-byte floats; a
 * 13-byte file gives three values.
 */
using System.IO;

namespace YourBeatingHeart.Main.Helper
{
    public static class CurveEditorHelper
    {
        public static float[] ReadCurveFile(string path)
        {

            FileStream fileReader = File.Open(path, FileMode.Open);
            BinaryReader binaryReader = new BinaryReader(fileReader);

            bool noSaved = binaryReader.ReadBoolean();

            // Subtracting 1 skips the flag byte, and integer division drops any trailing partial
            // float.
            float[] curveResult = new float[((fileReader.Length - 1) / 4)];

            for (int i = 0; i < curveResult.Length; i++)
            {
                curveResult[i] = binaryReader.ReadSingle();
            }

            binaryReader.Close();

            return curveResult;
        }
    }
}
