/*
 * Identifies the driver and motor that a saved status display setting belongs to, using four
 * configuration strings. Two keys are equal when all four strings match by ordinal comparison, so
 * saved settings are found by value rather than by reference.
 */
using System;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    public class StatusDisplayRestoreKey
    {
        public string DriverSeries { get; set; }
        public string DriverSubseries { get; set; }
        public string DriverProductClassification { get; set; }
        public string MotorProductClassification { get; set; }

        public override bool Equals(object obj)
        {
            // Null and objects of any other type give false.
            StatusDisplayRestoreKey target = obj as StatusDisplayRestoreKey;
            if (target == null)
            {
                return false;
            }

            // Null fields match each other, so a key read from a configuration that lacks all four
            // values still matches one saved with the same missing values.
            return  DriverSeries == target.DriverSeries &&
                    DriverSubseries == target.DriverSubseries &&
                    DriverProductClassification == target.DriverProductClassification &&
                    MotorProductClassification == target.MotorProductClassification;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(StatusDisplayRestoreKey src, StatusDisplayRestoreKey dst)
        {
            // The same reference, including both sides null, is equal. Exactly one null side is
            // unequal. Any other pair is decided by the four-string Equals.
            if (ReferenceEquals(src, dst))
            {
                return true;
            }

            if (ReferenceEquals(src, null) || ReferenceEquals(dst, null))
            {
                return false;
            }

            return src.Equals(dst);
        }

        public static bool operator !=(StatusDisplayRestoreKey src, StatusDisplayRestoreKey dst)
        {
            return !(src == dst);
        }

    }
}
