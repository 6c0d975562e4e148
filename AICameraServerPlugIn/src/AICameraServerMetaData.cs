/*
 * Packs detected object attributes for people, vehicles, faces and license plates into a single
 * 64-bit tag, and for the first three unpacks a tag back into fields. Each class pairs a bit
 * position with a mask per attribute: GetUInt64 shifts every field to its position and ORs the
 * results, and SetUInt64 shifts the tag right and masks each slot. All four classes put version 1
 * in bits 60-63 and likelihood in bits 48-55, so those two slots are read the same way whatever
 * the object kind. The string-to-index helpers turn label text into the small integers that the
 * attribute slots hold.
 */
using System;

namespace AICameraServerPlugIn
{
    /// <summary>
    /// Person tag layout: version 60-63, likelihood 48-55, gender 44-47, upper colors 40-43 and
    /// 36-39, lower colors 32-35 and 28-31, upper and lower length 26-27 and 24-25, hat 22-23, bag
    /// 20-21. Bits 56-59 and 0-19 are never set.
    /// </summary>
    public class person_v1
    {
        /// <summary>
        /// Each mask gives the width of a slot once it is shifted down to bit 0, and the matching
        /// position gives where that slot starts in the tag; SetUInt64 uses both, GetUInt64 uses
        /// only the positions.
        /// </summary>
        private static readonly UInt64 Version_bitMask     = 0x000F;       // [0   - 15]
        private static readonly Int32  Version_bitposition = 60;           // [60  - 63]
        private static readonly UInt64 Likelihood_bitMask  = 0x00FF;       // [0   - 255]
        private static readonly Int32  Likelihood_bitposition = 48;        // [48  - 55]
        private static readonly UInt64 Gender_bitMask      = 0x000F;       // [0   - 15]
        private static readonly Int32  Gender_bitposition  = 44;           // [44  - 47]
        private static readonly UInt64 UpColor1_bitMask    = 0x000F;       // [0   - 15]
        private static readonly Int32  UpColor1_bitposition = 40;          // [40  - 43]
        private static readonly UInt64 UpColor2_bitMask    = 0x000F;       // [0   - 15]
        private static readonly Int32  UpColor2_bitposition = 36;          // [36  - 39]
        private static readonly UInt64 LowColor1_bitMask   = 0x000F;       // [0   - 15]
        private static readonly Int32  LowColor1_bitposition = 32;         // [32  - 35]
        private static readonly UInt64 LowColor2_bitMask   = 0x000F;       // [0   - 15]
        private static readonly Int32  LowColor2_bitposition = 28;         // [28  - 31]
        private static readonly UInt64 UpLen_bitMask       = 0x0003;       // [0   - 3]
        private static readonly Int32  UpLen_bitposition   = 26;           // [26  - 27]
        private static readonly UInt64 LowLen_bitMask      = 0x0003;       // [0   - 3]
        private static readonly Int32  LowLen_bitposition  = 24;           // [24  - 25]
        private static readonly UInt64 Hat_bitMask         = 0x0003;       // [0   - 3]
        private static readonly Int32  Hat_bitposition     = 22;           // [22  - 23]
        private static readonly UInt64 Bag_bitMask         = 0x0003;       // [0   - 3]
        private static readonly Int32  Bag_bitposition     = 20;           // [20  - 21]
        /// <summary>
        /// Only SetUInt64 fills Version; GetUInt64 ignores this field and always writes 1.
        /// </summary>
        public UInt64 Version;
        /// <summary>
        /// Holds 0-255 to fit its 8-bit slot.
        /// </summary>
        public UInt64 Likelihood;
        public UInt64 Gender;
        public UInt64 UpColor1;
        public UInt64 UpColor2;
        public UInt64 LowColor1;
        public UInt64 LowColor2;
        public UInt64 UpLen;
        public UInt64 LowLen;
        public UInt64 Hat;
        public UInt64 Bag;

        /// <summary>
        /// Builds the tag by OR-ing each field shifted to its position. For example, Likelihood
        /// 200, Gender 2 and UpColor1 4 give 0x1000000000000000 | 0x00C8000000000000 |
        /// 0x0000200000000000 | 0x0000040000000000 = 0x10C8240000000000.
        /// </summary>
        public UInt64 GetUInt64()
        {
            Int64 temp = 0;
            UInt64 value = 0;

            // The version slot is filled from the constant 1, so a tag built here always decodes
            // with Version 1.
            value = ((UInt64)1 << Version_bitposition);
            temp = (temp | (Int64)value);
            // Fields are shifted without masking, so each one must already fit its slot; a larger
            // value would carry into the higher slots.
            value = (Likelihood << Likelihood_bitposition);
            temp = (temp | (Int64)value);
            value = (Gender << Gender_bitposition);
            temp = (temp | (Int64)value);
            value = (UpColor1 << UpColor1_bitposition);
            temp = (temp | (Int64)value);
            value = (UpColor2 << UpColor2_bitposition);
            temp = (temp | (Int64)value);
            value = (LowColor1 << LowColor1_bitposition);
            temp = (temp | (Int64)value);
            value = (LowColor2 << LowColor2_bitposition);
            temp = (temp | (Int64)value);
            value = (UpLen << UpLen_bitposition);
            temp = (temp | (Int64)value);
            value = (LowLen << LowLen_bitposition);
            temp = (temp | (Int64)value);
            value = (Hat << Hat_bitposition);
            temp = (temp | (Int64)value);
            value = (Bag << Bag_bitposition);
            temp = (temp | (Int64)value);

            return (UInt64)temp;
        }

        /// <summary>
        /// Reverses GetUInt64: each field is the tag shifted right by its position and ANDed with
        /// its mask, so bits outside the defined slots are dropped. Unpacking 0x10C8240000000000
        /// gives Version 1, Likelihood 200, Gender 2, UpColor1 4 and zero for the rest.
        /// </summary>
        public void SetUInt64(UInt64 customTag)
        {
            UInt64 value = 0;

            // Shifting first brings the slot down to bit 0, so a single small mask can cut it out.
            value = (customTag >> Version_bitposition);
            Version = (value & Version_bitMask);
            value = (customTag >> Likelihood_bitposition);
            Likelihood = (value & Likelihood_bitMask);
            value = (customTag >> Gender_bitposition);
            Gender = (value & Gender_bitMask);
            value = (customTag >> UpColor1_bitposition);
            UpColor1 = (value & UpColor1_bitMask);
            value = (customTag >> UpColor2_bitposition);
            UpColor2 = (value & UpColor2_bitMask);
            value = (customTag >> LowColor1_bitposition);
            LowColor1 = (value & LowColor1_bitMask);
            value = (customTag >> LowColor2_bitposition);
            LowColor2 = (value & LowColor2_bitMask);
            value = (customTag >> UpLen_bitposition);
            UpLen = (value & UpLen_bitMask);
            value = (customTag >> LowLen_bitposition);
            LowLen = (value & LowLen_bitMask);
            value = (customTag >> Hat_bitposition);
            Hat = (value & Hat_bitMask);
            value = (customTag >> Bag_bitposition);
            Bag = (value & Bag_bitMask);
        }

        /// <summary>
        /// Matches the exact, case-sensitive text "Female" or "Male"; any other string, including
        /// null, gives 0.
        /// </summary>
        public UInt64 GetGenderIdx(string gender)
        {
            var index = 0U;
            if (gender == "Female") index = 1U;
            else if (gender == "Male") index = 2U;
            return index;
        }

        /// <summary>
        /// Maps the nine color names to 1-9, which fits the 4-bit color slots; unknown text gives
        /// 0, the same value an unset field packs as.
        /// </summary>
        public UInt64 GetColorIdx(string color)
        {
            var index = 0U;
            if (color == "Black") index = 1U;
            else if (color == "Gray") index = 2U;
            else if (color == "White") index = 3U;
            else if (color == "Red") index = 4U;
            else if (color == "Orange") index = 5U;
            else if (color == "Yellow") index = 6U;
            else if (color == "Green") index = 7U;
            else if (color == "Blue") index = 8U;
            else if (color == "Purple") index = 9U;
            return index;
        }

        /// <summary>
        /// Returns 0-2, which fits the 2-bit UpLen and LowLen slots.
        /// </summary>
        public UInt64 GetLengthIdx(string len)
        {
            var index = 0U;
            if (len == "Long") index = 1U;
            else if (len == "Short") index = 2U;
            return index;
        }
    }

    /// <summary>
    /// Vehicle tag layout: version 60-63, likelihood 48-55, type 44-47, color 40-43 and 36-39. Bits
    /// 56-59 and 0-35 stay zero.
    /// </summary>
    public class vehicle_v1
    {
        private static readonly UInt64 Version_bitMask     = 0x000F;       // [0   - 15]
        private static readonly Int32  Version_bitposition = 60;           // [60  - 63]
        private static readonly UInt64 Likelihood_bitMask  = 0x00FF;       // [0   - 255]
        private static readonly Int32  Likelihood_bitposition = 48;        // [48  - 55]
        private static readonly UInt64 Type_bitMask        = 0x000F;       // [0   - 15]
        private static readonly Int32  Type_bitposition    = 44;           // [44  - 47]
        private static readonly UInt64 Color1_bitMask      = 0x000F;       // [0   - 15]
        private static readonly Int32  Color1_bitposition  = 40;           // [40  - 43]
        private static readonly UInt64 Color2_bitMask      = 0x000F;       // [0   - 15]
        private static readonly Int32  Color2_bitposition  = 36;           // [36  - 39]
        public UInt64 Version;
        public UInt64 Likelihood;
        public UInt64 Type;
        public UInt64 Color1;
        public UInt64 Color2;

        /// <summary>
        /// Same build as person_v1.GetUInt64: version fixed at 1, fields shifted without masking,
        /// so each must fit its slot.
        /// </summary>
        public UInt64 GetUInt64()
        {
            Int64 temp = 0;
            UInt64 value = 0;

            value = ((UInt64)1 << Version_bitposition);
            temp = (temp | (Int64)value);
            value = (Likelihood << Likelihood_bitposition);
            temp = (temp | (Int64)value);
            value = (Type << Type_bitposition);
            temp = (temp | (Int64)value);
            value = (Color1 << Color1_bitposition);
            temp = (temp | (Int64)value);
            value = (Color2 << Color2_bitposition);
            temp = (temp | (Int64)value);

            return (UInt64)temp;
        }

        /// <summary>
        /// Same as person_v1.SetUInt64: each slot is shifted down and masked; bits below 36 are
        /// ignored.
        /// </summary>
        public void SetUInt64(UInt64 customTag)
        {
            UInt64 value = 0;

            value = (customTag >> Version_bitposition);
            Version = (value & Version_bitMask);
            value = (customTag >> Likelihood_bitposition);
            Likelihood = (value & Likelihood_bitMask);
            value = (customTag >> Type_bitposition);
            Type = (value & Type_bitMask);
            value = (customTag >> Color1_bitposition);
            Color1 = (value & Color1_bitMask);
            value = (customTag >> Color2_bitposition);
            Color2 = (value & Color2_bitMask);
        }

        /// <summary>
        /// Returns 1-5 for the five vehicle names, which fits the 4-bit type slot; any other text
        /// gives 0.
        /// </summary>
        public UInt64 GetVehicleTypeIdx(string vehicleType)
        {
            var index = 0U;
            if (vehicleType == "Car") index = 1U;
            else if (vehicleType == "Bus") index = 2U;
            else if (vehicleType == "Truck") index = 3U;
            else if (vehicleType == "Motorcycle") index = 4U;
            else if (vehicleType == "Bicycle") index = 5U;
            return index;
        }

        /// <summary>
        /// Uses the same color numbering as person_v1, so a color index means the same on both tag
        /// kinds.
        /// </summary>
        public UInt64 GetColorIdx(string color)
        {
            var index = 0U;
            if (color == "Black") index = 1U;
            else if (color == "Gray") index = 2U;
            else if (color == "White") index = 3U;
            else if (color == "Red") index = 4U;
            else if (color == "Orange") index = 5U;
            else if (color == "Yellow") index = 6U;
            else if (color == "Green") index = 7U;
            else if (color == "Blue") index = 8U;
            else if (color == "Purple") index = 9U;
            return index;
        }
    }

    /// <summary>
    /// Face tag layout: version 60-63, likelihood 48-55, gender 44-47, age 40-43, hat 38-39, glass
    /// 36-37, mask 34-35. Bits 56-59 and 0-33 stay zero.
    /// </summary>
    public class face_v1
    {
        private static UInt64 Version_bitMask      = 0x000F;       // [0   - 15]
        private static Int32  Version_bitposition  = 60;           // [60  - 63]
        private static UInt64 Likelihood_bitMask   = 0x00FF;       // [0   - 255]
        private static Int32  Likelihood_bitposition = 48;         // [48  - 55]
        private static readonly UInt64 Gender_bitMask      = 0x000F;       // [0   - 15]
        private static readonly Int32  Gender_bitposition  = 44;           // [44  - 47]
        private static readonly UInt64 Age_bitMask         = 0x000F;       // [0   - 15]
        private static readonly Int32  Age_bitposition     = 40;           // [40  - 43]
        private static readonly UInt64 Hat_bitMask         = 0x0003;       // [0   - 3]
        private static readonly Int32  Hat_bitposition     = 38;           // [38  - 39]
        private static readonly UInt64 Glass_bitMask       = 0x0003;       // [0   - 3]
        private static readonly Int32  Glass_bitposition   = 36;           // [36  - 37]
        private static readonly UInt64 Mask_bitMask        = 0x0003;       // [0   - 3]
        private static readonly Int32  Mask_bitposition    = 34;           // [34  - 35]
        public UInt64 Version;
        public UInt64 Likelihood;
        public UInt64 Gender;
        public UInt64 Age;
        public UInt64 Hat;
        public UInt64 Glass;
        public UInt64 Mask;

        /// <summary>
        /// Same build as the other classes, with version fixed at 1; Hat, Glass and Mask must be
        /// 0-3 and the rest must fit their 4- or 8-bit slots.
        /// </summary>
        public UInt64 GetUInt64()
        {
            Int64 temp = 0;
            UInt64 value = 0;

            value = ((UInt64)1 << Version_bitposition);
            temp = (temp | (Int64)value);
            value = (Likelihood << Likelihood_bitposition);
            temp = (temp | (Int64)value);
            value = (Gender << Gender_bitposition);
            temp = (temp | (Int64)value);
            value = (Age << Age_bitposition);
            temp = (temp | (Int64)value);
            value = (Hat << Hat_bitposition);
            temp = (temp | (Int64)value);
            value = (Glass << Glass_bitposition);
            temp = (temp | (Int64)value);
            value = (Mask << Mask_bitposition);
            temp = (temp | (Int64)value);

            return (UInt64)temp;
        }

        /// <summary>
        /// Decodes each slot by shift and mask, as in person_v1; bits below 34 are ignored.
        /// </summary>
        public void SetUInt64(UInt64 customTag)
        {
            UInt64 value = 0;

            value = (customTag >> Version_bitposition);
            Version = (value & Version_bitMask);
            value = (customTag >> Likelihood_bitposition);
            Likelihood = (value & Likelihood_bitMask);
            value = (customTag >> Gender_bitposition);
            Gender = (value & Gender_bitMask);
            value = (customTag >> Age_bitposition);
            Age = (value & Age_bitMask);
            value = (customTag >> Hat_bitposition);
            Hat = (value & Hat_bitMask);
            value = (customTag >> Glass_bitposition);
            Glass = (value & Glass_bitMask);
            value = (customTag >> Mask_bitposition);
            Mask = (value & Mask_bitMask);
        }

        /// <summary>
        /// Uses the same gender numbering as person_v1.GetGenderIdx.
        /// </summary>
        public UInt64 GetGenderIdx(string gender)
        {
            var index = 0U;
            if (gender == "Female") index = 1U;
            else if (gender == "Male") index = 2U;
            return index;
        }

        /// <summary>
        /// Returns 1-4 for the four age names, within the 4-bit age slot; any other text gives 0.
        /// </summary>
        public UInt64 GetAgeIdx(string age)
        {
            var index = 0U;
            if (age == "Child") index = 1U;
            else if (age == "Young") index = 2U;
            else if (age == "Middle") index = 3U;
            else if (age == "Old") index = 4U;
            return index;
        }
    }

    /// <summary>
    /// A plate tag carries only version 1 and likelihood; all other bits are zero, and there is no
    /// decoder here.
    /// </summary>
    public class licenseplate_v1
    {
        /// <summary>
        /// These positions match the other classes, so any of their SetUInt64 methods reads the
        /// same Version and Likelihood from a plate tag.
        /// </summary>
        private static readonly Int32  Version_bitposition = 60;           // [60  - 63]
        private static readonly Int32  Likelihood_bitposition = 48;        // [48  - 55]
        public UInt64 Likelihood;

        public UInt64 GetUInt64()
        {
            Int64 temp = 0;
            UInt64 value = 0;

            value = ((UInt64)1 << Version_bitposition);
            temp = (temp | (Int64)value);
            // As elsewhere, Likelihood is not masked, so it must stay within 0-255 to keep clear
            // of bits 56 and up.
            value = (Likelihood << Likelihood_bitposition);
            temp = (temp | (Int64)value);

            return (UInt64)temp;
        }
    }
}
