using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Client.Application.Model
{
	/// <exclude/>
	/// <summary>
	/// Defines the screens and their appearance.
	/// </summary>
	public sealed class Screen
	{
		public Screen(ScreenProfile profile)
		{
			this.Profile = profile;
			this.DeviceModel = this.Profile.DeviceType == ScreenProfileDeviceType.StandardMonitor ? string.Empty : "Custom";
			this.DiagonalSize = this.Profile.DeviceType == ScreenProfileDeviceType.StandardMonitor ? 24 : this.Profile.DeviceType == ScreenProfileDeviceType.Tablet ? 10 : 5;
			this.Resolution = this.Profile.DeviceType != ScreenProfileDeviceType.StandardMonitor ? new System.Windows.Size(1080, 1920) : new System.Windows.Size(1920, 1080);
			this.Relationships = new List<ScreenRelationship>();
		}

		/// <summary>
		/// The chained constructor sets the device defaults before the XML overrides them.
		/// </summary>
		internal Screen(ScreenProfile profile, XElement element)
			: this(profile)
		{
			this.Deserialize(element);
		}

		#region P R O P E R T I E S

		/// <summary>
		/// Gets the profile of the screen.
		/// </summary>
		public ScreenProfile Profile { get; }

		/// <summary>
		/// Gets or sets the name of the screen.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the resolution of the screen.
		/// </summary>
		/// <value>The resolution of the screen in pixels.</value>
		public Size Resolution { get; set; }

		/// <summary>
		/// Constant defining the height of a TaskBar.
		/// </summary>
		internal const double TaskbarHeight = 40;

		/// <summary>
		/// Constant defining the width of a TaskBar.
		/// </summary>
		internal const double TaskbarWidth = 62;

		/// <summary>
		/// Constant defining the height of the Application's Toolbar.
		/// </summary>
		internal const double TitlebarHeight = 33;

		/// <summary>
		/// Constant defining window border.
		/// </summary>
		internal const double Border = 2;

		/// <summary>
		/// Constant defining the minimum width of a titlebar.
		/// Minimum one full set of icon + 4 buttons.
		/// </summary>
		internal const double MinTitlebarWidth = 166;

		/// <summary>
		/// Gets or sets the diagonal size of the monitor in inches.
		/// </summary>
		public double DiagonalSize { get; set; }

		/// <summary>
		/// Gets relationships to other monitors.
		/// </summary>
		public ICollection<ScreenRelationship> Relationships { get; }

		/// <summary>
		/// Gets or sets a value indicating whether a taskbar should be displayed or not.
		/// </summary>
		public bool HasTaskbar { get; set; }

		/// <summary>
		/// Gets or sets the position of the taskbar.
		/// </summary>
		/// <value>The taskbar position.</value>
		public TaskbarPosition TaskbarPosition { get; set; }

		/// <summary>
		/// Gets or sets the device model.
		/// </summary>
		/// <value>The device model.</value>
		public string DeviceModel { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this screen is a touch screen.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is a touch screen; otherwise, <c>false</c>.
		/// </value>
		public bool IsTouchscreen { get; set; }

		/// <summary>
		/// Gets or sets the touch lock level.
		/// </summary>
		/// <value>The touch lock level.</value>
		public TouchLockLevel TouchLockLevel { get; set; }

		/// <summary>
		/// Gets or sets the touch lock position.
		/// </summary>
		/// <value>The touch lock position.</value>
		public TouchLockPosition TouchLockPosition { get; set; }
		#endregion

		/// <summary>
		/// Using the PPI, determines the logical resolution based of the actual resolution using the below table.
		/// Note: 1 scale is 96 PPI.
		/// PPI	0 - 160	/ Scale Factor of 1
		/// PPI	161 - 240	/ Scale Factor of 1.5
		/// PPI	241 - 320	/ Scale Factor of 2
		/// PPI	321 - 480	/ Scale Factor of 3
		/// PPI	481 - ∞	/ Scale Factor of 4
		/// </summary>
		public Size LogicalResolution
		{
			get
			{
				if (this.Profile.DeviceType == ScreenProfileDeviceType.StandardMonitor)
				{
					return this.Resolution;
				}

				var ppi = this.PPI;
				// Non-monitor devices are scaled by PPI band. PPI is an integer, so the bands
				// leave no gaps. Example: a 1080x1920 phone at 5 inches is 441 PPI, so it gets
				// factor 3 and 360x640. At 10 inches it is 220 PPI, so it gets factor 1.5 and
				// 720x1280.
				var factors = new[]
						{
							new { Min = 0, Max = 160, Factor = 1d },
							new { Min = 161, Max = 240, Factor = 1.5d },
							new { Min = 241, Max = 320, Factor = 2d },
							new { Min = 321, Max = 480, Factor = 3d },
							new { Min = 481, Max = int.MaxValue, Factor = 4d }
						};
				// A PPI below 0 matches no band and keeps this factor of 4.
				var factor = 4d;
				foreach (var item in factors)
				{
					if (ppi >= item.Min && ppi <= item.Max)
					{
						factor = item.Factor;
						break;
					}
				}

				var width = Math.Round(this.Resolution.Width / factor, 0);
				var height = Math.Round(this.Resolution.Height / factor, 0);

				return new System.Windows.Size(width, height);
			}
		}

		/// <summary>
		/// Gets the Pixels-Per-Inch of the monitor.
		/// </summary>
		public int PPI
		{
			get
			{
				// A zero diagonal would divide to infinity, and Convert.ToInt32 would then throw
				// OverflowException.
				if (this.DiagonalSize.Equals(0.0))
				{
					return 0;
				}

				// Diagonal pixels over diagonal inches, rounded to the nearest integer. Example:
				// 1920x1080 at 24 inches gives 2203 / 24, which is 92.
				return Convert.ToInt32(Math.Sqrt(Math.Pow(this.Resolution.Width, 2) + Math.Pow(this.Resolution.Height, 2)) / this.DiagonalSize);
			}
		}

		internal Common.MonitorInfo Monitor { get; set; }


		/// <summary>
		/// Check to see if the arrangement has a taskbar, or title bar and returns the proper available resolution.
		/// </summary>
		/// <param name="initialState">The initial state of the layout.</param>
		/// <param name="hasTitleBar">Whether a title bar is shown.</param>
		/// <returns>The available resolution.</returns>
		public Size GetAdjustedResolution(LayoutState initialState, bool hasTitleBar)
		{
			// Size is a struct, so the deductions below never change Resolution.
			var size = this.Profile.DeviceType == ScreenProfileDeviceType.StandardMonitor ? this.Resolution : this.LogicalResolution;

			//Floating In Window
			if (initialState == LayoutState.FloatingInWindow)
			{
				// A floating window gets the whole area with no bar or border deductions.
				return size;
			}

			//Deduct Taskbar
			if (this.HasTaskbar)
			{
				switch (this.TaskbarPosition)
				{
					case TaskbarPosition.Top:
					case TaskbarPosition.Bottom:
						// System.Windows.Size throws ArgumentException if a deduction would make
						// Width or Height negative.
						size.Height -= TaskbarHeight;
						break;
					case TaskbarPosition.Left:
					case TaskbarPosition.Right:
						size.Width -= TaskbarWidth;
						break;
				}
			}

			//Deduct Titlebar
			if (hasTitleBar)
			{
				size.Height -= TitlebarHeight;
			}

			//Deduct the border if it's not full screen.
			if (initialState != LayoutState.FullScreen)
			{
				// Example: 1920x1080 with a bottom taskbar, a title bar and a windowed state gives
				// 1918x1005.
				size.Height -= Border;
				size.Width -= Border;
			}

			return size;
		}

		internal XElement Serialize()
		{
			// XAttribute throws on a null value, so Name must be set before saving.
			var element = new XElement(
				"Screen",
				this.Relationships.Select(s => s.Serialize()),
				new XAttribute("Name", this.Name),
				new XAttribute("Width", this.Resolution.Width),
				new XAttribute("Height", this.Resolution.Height),
				new XAttribute("IsTouchScreen", this.IsTouchscreen));

			// Only the attributes for this device type are written, and Deserialize reads exactly
			// the same set. Keep the two switches in step.
			switch (this.Profile.DeviceType)
			{
				case ScreenProfileDeviceType.StandardMonitor:
					element.Add(new XAttribute("HasTaskbar", this.HasTaskbar));
					element.Add(new XAttribute("TaskbarPosition", this.TaskbarPosition));
					break;
				case ScreenProfileDeviceType.Tablet:
				case ScreenProfileDeviceType.Phone:
					element.Add(new XAttribute("DiagonalSize", this.DiagonalSize));
					element.Add(new XAttribute("DeviceModel", this.DeviceModel));
					break;
			}

			if (this.IsTouchscreen)
			{
				element.Add(new XAttribute("TouchLockLevel", this.TouchLockLevel));
				if (this.TouchLockLevel != TouchLockLevel.None)
				{
					// The position is written only with a lock level other than None, which
					// matches the guard in Deserialize.
					element.Add(new XAttribute("TouchLockPosition", this.TouchLockPosition));
				}
			}

			return element;
		}

		internal void Deserialize(XElement element)
		{
			this.Name = (string)element.Attribute("Name");
			// These casts throw if Width or Height is missing or is not an integer.
			this.Resolution = new Size((int)element.Attribute("Width"), (int)element.Attribute("Height"));

			// Fields for the other device type keep their constructor defaults. For example, a
			// monitor keeps DiagonalSize 24.
			switch (this.Profile.DeviceType)
			{
				case ScreenProfileDeviceType.StandardMonitor:
					this.HasTaskbar = (bool)element.Attribute("HasTaskbar");
					// Enum.Parse throws on a missing or unknown name.
					this.TaskbarPosition = (TaskbarPosition)Enum.Parse(typeof(TaskbarPosition), (string)element.Attribute("TaskbarPosition"));
					break;
				case ScreenProfileDeviceType.Tablet:
				case ScreenProfileDeviceType.Phone:
					this.DiagonalSize = (double)element.Attribute("DiagonalSize");
					this.DeviceModel = (string)element.Attribute("DeviceModel");
					break;
			}

			// Clearing first keeps a reload from duplicating relationships.
			this.Relationships.Clear();
			this.Relationships.AddRange(element.Elements("ScreenRelationship").Select(e => new ScreenRelationship(e)));

			var isTouch = element.Attribute("IsTouchScreen");
			// A missing IsTouchScreen attribute reads as false and skips the touch lock fields.
			this.IsTouchscreen = isTouch != null && (bool)isTouch;
			if (this.IsTouchscreen)
			{
				this.TouchLockLevel = (TouchLockLevel)Enum.Parse(typeof(TouchLockLevel), (string)element.Attribute("TouchLockLevel"));
				if (this.TouchLockLevel != TouchLockLevel.None)
				{
					this.TouchLockPosition = (TouchLockPosition)Enum.Parse(typeof(TouchLockPosition), (string)element.Attribute("TouchLockPosition"));
				}
			}
		}
	}
}
