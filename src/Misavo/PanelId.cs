namespace Misavo;

/// <summary>A section row's state at the cursor.</summary>
internal enum SectionRowState { Plain, Done, Current }

/// <summary>One panel's id.</summary>
internal enum PanelId { Pace, Mileage, Incline, Power, Cadence, HeartRate, Workout, Engine, Plan, Erg, Ftp }
