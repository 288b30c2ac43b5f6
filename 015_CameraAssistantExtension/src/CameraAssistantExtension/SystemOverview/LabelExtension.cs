/*
 * Sets a label's font from raw font bytes, keeping every loaded font in one static private
 * collection. Each call copies the bytes to unmanaged memory, adds them to the shared collection
 * and reads the family name through a throwaway collection. It then picks the matching family from
 * the shared collection. The label keeps its current size and takes the given style.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview
{
    public static class LabelExtension
    {
        private static readonly PrivateFontCollection PrivateFontCollection = new PrivateFontCollection();

        /// <summary>
        /// Each call adds the font again; the label gets the family of the font just passed.
        /// </summary>
        public static void SetCustomizedFont(
            this Label label,
            byte[] fontFromResources,
            FontStyle style = FontStyle.Regular)
        {
            var dataLength = fontFromResources.Length;
            var pointer = Marshal.AllocCoTaskMem(dataLength);
            Marshal.Copy(fontFromResources, 0, pointer, dataLength);
            PrivateFontCollection.AddMemoryFont(pointer, dataLength);

            string familyName;
            // A collection holding only this font tells which family name the bytes add.
            using (var passedFonts = new PrivateFontCollection())
            {
                passedFonts.AddMemoryFont(pointer, dataLength);
                familyName = passedFonts.Families[0].Name;
            }

            // If no family matches the name, the first family in the shared collection is used.
            var family = PrivateFontCollection.Families[0];
            foreach (var candidate in PrivateFontCollection.Families)
            {
                if (candidate.Name == familyName)
                {
                    family = candidate;
                    break;
                }
            }

            label.Font = new Font(
                family,
                label.Font.Size,
                style);
        }
    }
}
