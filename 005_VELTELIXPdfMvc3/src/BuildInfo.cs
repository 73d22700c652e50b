/// <summary>
/// Exposes one fixed build timestamp, set at type initialization, through a static field.
/// </summary>
class BuildInfo
{
	public static System.DateTime Build_Date = new System.DateTime(2014,1,31,15,17,12);
}
