/* AUTO-GENERATED CODE - DO NOT EDIT */


namespace RewiredConsts
{
	public static class Category
    {
        public const int Default = 0;
        public const int Reversed = 7;
        public const int Aiming = 3;
        public const int UI = 1;
        public const int System = 2;
        // Default map for the dpad on the right or on the left side (Persistence.dpad 1 or 0).
        public const int DEFAULT_MAP_DPAD_RIGHT = Default;
        public const int DEFAULT_MAP_DPAD_LEFT = Reversed;
    }
}
