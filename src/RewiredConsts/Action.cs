/* AUTO-GENERATED CODE - DO NOT EDIT */

using System;

namespace RewiredConsts
{
	public static class Action
    {
		/// <summary>
		/// Move left or right
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_move_horizontally")]
        public const int Move_Horizontal = 4;
		/// <summary>
		/// Move up or down
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_move_vertically")]
        public const int Move_Vertical = 5;
		/// <summary>
		/// Rest till foes are near or some important event happens
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_rest")]
        public const int Rest = 7;
		/// <summary>
		/// Get object that you have stepped on
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_get")]
        public const int Get = 8;
		/// <summary>
		/// Drop object in hand
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_drop")]
        public const int Drop = 9;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_use")]
        public const int Use = 10;
		/// <summary>
		/// Checks menu that contains items that you have collected
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_inventory")]
        public const int Inventory = 22;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_ability1")]
        public const int Ability1 = 11;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_ability2")]
        public const int Ability2 = 12;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_ability3")]
        public const int Ability3 = 13;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_ability4")]
        public const int Ability4 = 14;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_ability5")]
        public const int Ability5 = 15;
		/// <summary>
		/// Open full map, return from map to the game
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_toggle_map")]
        public const int ToggleMap = 18;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_toggle_log")]
        public const int ToggleLog = 29;
		/// <summary>
		/// Scroll to zoom in and out of the world
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_zoom")]
        public const int Zoom = 19;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_toggle_help")]
        public const int ToggleHelp = 30;
		/// <summary>
		/// Open inventory window
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_open_inventory")]
        public const int OpenInventory = 31;
		/// <summary>
		/// Close inventory window
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default" , friendlyName = "action_close_inventory")]
        public const int CloseInventory = 32;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UI related actions" , friendlyName = "UIHorizontal")]
        public const int UIHorizontal = 0;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UI related actions" , friendlyName = "UIVertical")]
        public const int UIVertical = 1;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UI related actions" , friendlyName = "UISubmit")]
        public const int UISubmit = 2;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UI related actions" , friendlyName = "UICancel")]
        public const int UICancel = 3;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UI related actions" , friendlyName = "UISelect")]
        public const int UISelect = 6;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UI related actions" , friendlyName = "UIScroll")]
        public const int UIScroll = 33;
		/// <summary>
		/// Open menu
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "System" , friendlyName = "Menu")]
        public const int Menu = 17;
		/// <summary>
		/// Closes cursor mode, returns from cursor to normal actions
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Targeting" , friendlyName = "action_exit_aiming")]
        public const int ExitAiming = 25;
		/// <summary>
		/// Try select next target to launch ability
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Targeting" , friendlyName = "action_next_target")]
        public const int NextTarget = 26;
		/// <summary>
		/// Try select previous target to launch ability
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Targeting" , friendlyName = "action_previous_target")]
        public const int PreviousTarget = 27;
		/// <summary>
		/// Confirm that cursor targets right cell
		/// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Targeting" , friendlyName = "action_confirm_target")]
        public const int ConfirmTarget = 28;
		// Names the scripts use for the actions above.
        public const int Exit = UICancel;
        public const int Use1 = Use;
        public const int MenuSubmit = UISubmit;
        public const int MoveHorizontal = Move_Horizontal;
        public const int MoveVertical = Move_Vertical;
		// The aim stick, read by ColumnNavigator when the move stick is idle.
        public const int AimHorizontal = 34;
        public const int AimVertical = 35;
    }
}
