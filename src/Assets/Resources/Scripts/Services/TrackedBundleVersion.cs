/*
 * Keeps a fixed catalogue of tracked bundle versions and one shared instance that lists them in
 * order and names the current one. Each version is a static TrackedBundleVersionInfo built from a
 * label and an integer. The constructor copies them into history in declaration order and appends
 * current last. Callers read the current version through the static Current property, and the
 * Android version code through a separate property that returns a literal.
 */
using System.Collections;

public class TrackedBundleVersion {
	public static readonly string bundleIdentifier = "com.soltavex.ralleto";

	/// <summary>
	/// The second argument goes up by one in declaration order, from 0 here to 43 for 1.0.8, and
	/// does not follow the label's numeric order. 0.14.4 gets 13 and 0.14.3 gets 14, and 1.0.3 gets
	/// 37 while 1.0.2 gets 38. Anything that orders by this integer follows this list, not the
	/// label.
	/// </summary>
	public static readonly TrackedBundleVersionInfo Version_0_2 = new TrackedBundleVersionInfo("0.2", 0);
	public static readonly TrackedBundleVersionInfo Version_0_4 = new TrackedBundleVersionInfo("0.4", 1);
	public static readonly TrackedBundleVersionInfo Version_0_5 = new TrackedBundleVersionInfo("0.5", 2);
	public static readonly TrackedBundleVersionInfo Version_0_6 = new TrackedBundleVersionInfo("0.6", 3);
	public static readonly TrackedBundleVersionInfo Version_0_7 = new TrackedBundleVersionInfo("0.7", 4);
	public static readonly TrackedBundleVersionInfo Version_0_8 = new TrackedBundleVersionInfo("0.8", 5);
	public static readonly TrackedBundleVersionInfo Version_0_10 = new TrackedBundleVersionInfo("0.10", 6);
	public static readonly TrackedBundleVersionInfo Version_0_11 = new TrackedBundleVersionInfo("0.11", 7);
	public static readonly TrackedBundleVersionInfo Version_0_12_0 = new TrackedBundleVersionInfo("0.12.0", 8);
	public static readonly TrackedBundleVersionInfo Version_0_13_0QA = new TrackedBundleVersionInfo("0.13.0-QA", 9);
	public static readonly TrackedBundleVersionInfo Version_0_14_0 = new TrackedBundleVersionInfo("0.14.0", 10);
	public static readonly TrackedBundleVersionInfo Version_0_14_1 = new TrackedBundleVersionInfo("0.14.1", 11);
	public static readonly TrackedBundleVersionInfo Version_0_14_2 = new TrackedBundleVersionInfo("0.14.2", 12);
	public static readonly TrackedBundleVersionInfo Version_0_14_4 = new TrackedBundleVersionInfo("0.14.4", 13);
	public static readonly TrackedBundleVersionInfo Version_0_14_3 = new TrackedBundleVersionInfo("0.14.3", 14);
	public static readonly TrackedBundleVersionInfo Version_0_14_5 = new TrackedBundleVersionInfo("0.14.5", 15);
	public static readonly TrackedBundleVersionInfo Version_0_15_0 = new TrackedBundleVersionInfo("0.15.0", 16);
	public static readonly TrackedBundleVersionInfo Version_0_17_0 = new TrackedBundleVersionInfo("0.17.0", 17);
	public static readonly TrackedBundleVersionInfo Version_0_17_1 = new TrackedBundleVersionInfo("0.17.1", 18);
	public static readonly TrackedBundleVersionInfo Version_0_17_2 = new TrackedBundleVersionInfo("0.17.2", 19);
	public static readonly TrackedBundleVersionInfo Version_0_17_3 = new TrackedBundleVersionInfo("0.17.3", 20);
	public static readonly TrackedBundleVersionInfo Version_0_18_0 = new TrackedBundleVersionInfo("0.18.0", 21);
	public static readonly TrackedBundleVersionInfo Version_0_18_3balance005 = new TrackedBundleVersionInfo("0.18.3-balance-005", 22);
	public static readonly TrackedBundleVersionInfo Version_0_19_0 = new TrackedBundleVersionInfo("0.19.0", 23);
	public static readonly TrackedBundleVersionInfo Version_0_20_0 = new TrackedBundleVersionInfo("0.20.0", 24);
	public static readonly TrackedBundleVersionInfo Version_0_21_0 = new TrackedBundleVersionInfo("0.21.0", 25);
	public static readonly TrackedBundleVersionInfo Version_0_22_0 = new TrackedBundleVersionInfo("0.22.0", 26);
	public static readonly TrackedBundleVersionInfo Version_0_25_0 = new TrackedBundleVersionInfo("0.25.0", 27);
	public static readonly TrackedBundleVersionInfo Version_0_28_0 = new TrackedBundleVersionInfo("0.28.0", 28);
	public static readonly TrackedBundleVersionInfo Version_0_35_0 = new TrackedBundleVersionInfo("0.35.0", 29);
	public static readonly TrackedBundleVersionInfo Version_0_35_2 = new TrackedBundleVersionInfo("0.35.2", 30);
	public static readonly TrackedBundleVersionInfo Version_0_35_3 = new TrackedBundleVersionInfo("0.35.3", 31);
	public static readonly TrackedBundleVersionInfo Version_0_36_2 = new TrackedBundleVersionInfo("0.36.2", 32);
	public static readonly TrackedBundleVersionInfo Version_0_37_1 = new TrackedBundleVersionInfo("0.37.1", 33);
	public static readonly TrackedBundleVersionInfo Version_0_38_2 = new TrackedBundleVersionInfo("0.38.2", 34);
	public static readonly TrackedBundleVersionInfo Version_1 = new TrackedBundleVersionInfo("1", 35);
	public static readonly TrackedBundleVersionInfo Version_1_0_1 = new TrackedBundleVersionInfo("1.0.1", 36);
	public static readonly TrackedBundleVersionInfo Version_1_0_3 = new TrackedBundleVersionInfo("1.0.3", 37);
	public static readonly TrackedBundleVersionInfo Version_1_0_2 = new TrackedBundleVersionInfo("1.0.2", 38);
	public static readonly TrackedBundleVersionInfo Version_1_0_4 = new TrackedBundleVersionInfo("1.0.4", 39);
	public static readonly TrackedBundleVersionInfo Version_1_0_5 = new TrackedBundleVersionInfo("1.0.5", 40);
	public static readonly TrackedBundleVersionInfo Version_1_0_6 = new TrackedBundleVersionInfo("1.0.6", 41);
	public static readonly TrackedBundleVersionInfo Version_1_0_7 = new TrackedBundleVersionInfo("1.0.7", 42);
	public static readonly TrackedBundleVersionInfo Version_1_0_8 = new TrackedBundleVersionInfo("1.0.8", 43);
	
	/// <summary>
	/// This is an untyped list, so entries come back as object and need a cast to
	/// TrackedBundleVersionInfo. After construction it holds 44 entries, with 0.2 at index 0 and,
	/// last, whatever current held when the constructor ran.
	/// </summary>
	public ArrayList history = new ArrayList();
	/// <summary>
	/// Instance field initialisers run before the constructor body, so this value is already set
	/// when the constructor appends it. Reassigning the field later changes what Current returns
	/// but not the entry already stored at the end of history.
	/// </summary>
	public TrackedBundleVersionInfo current = TrackedBundleVersion.Version_1_0_8;
	
	/// <summary>
	/// C# runs static field initialisers in textual order, so this line must stay below every
	/// Version_ field. Moved above them, the constructor would add null entries and current would
	/// start as null.
	/// </summary>
	public static readonly TrackedBundleVersion Instance = new TrackedBundleVersion();
	
	/// <summary>
	/// Reads through the shared Instance, so it reflects any later assignment to that object's
	/// current field.
	/// </summary>
	public static TrackedBundleVersionInfo Current {
		get {
			return TrackedBundleVersion.Instance.current;
		}
	}

	/// <summary>
	/// This is a fixed literal, not computed from current or its integer. Changing current leaves
	/// it unchanged, because no code links the two.
	/// </summary>
	public static int CurrentAndroidBundleVersionCode {
		get {
			return 4890;
		}
	}
	
	/// <summary>
	/// The constructor is public, so other instances can be made, each with its own history and
	/// current; only the one in Instance is reached through Current. The adds mirror the
	/// declaration order above, so while current is 1.0.8 each entry's position in history equals
	/// its integer.
	/// </summary>
	public TrackedBundleVersion()
	{
		history.Add(TrackedBundleVersion.Version_0_2);
		history.Add(TrackedBundleVersion.Version_0_4);
		history.Add(TrackedBundleVersion.Version_0_5);
		history.Add(TrackedBundleVersion.Version_0_6);
		history.Add(TrackedBundleVersion.Version_0_7);
		history.Add(TrackedBundleVersion.Version_0_8);
		history.Add(TrackedBundleVersion.Version_0_10);
		history.Add(TrackedBundleVersion.Version_0_11);
		history.Add(TrackedBundleVersion.Version_0_12_0);
		history.Add(TrackedBundleVersion.Version_0_13_0QA);
		history.Add(TrackedBundleVersion.Version_0_14_0);
		history.Add(TrackedBundleVersion.Version_0_14_1);
		history.Add(TrackedBundleVersion.Version_0_14_2);
		history.Add(TrackedBundleVersion.Version_0_14_4);
		history.Add(TrackedBundleVersion.Version_0_14_3);
		history.Add(TrackedBundleVersion.Version_0_14_5);
		history.Add(TrackedBundleVersion.Version_0_15_0);
		history.Add(TrackedBundleVersion.Version_0_17_0);
		history.Add(TrackedBundleVersion.Version_0_17_1);
		history.Add(TrackedBundleVersion.Version_0_17_2);
		history.Add(TrackedBundleVersion.Version_0_17_3);
		history.Add(TrackedBundleVersion.Version_0_18_0);
		history.Add(TrackedBundleVersion.Version_0_18_3balance005);
		history.Add(TrackedBundleVersion.Version_0_19_0);
		history.Add(TrackedBundleVersion.Version_0_20_0);
		history.Add(TrackedBundleVersion.Version_0_21_0);
		history.Add(TrackedBundleVersion.Version_0_22_0);
		history.Add(TrackedBundleVersion.Version_0_25_0);
		history.Add(TrackedBundleVersion.Version_0_28_0);
		history.Add(TrackedBundleVersion.Version_0_35_0);
		history.Add(TrackedBundleVersion.Version_0_35_2);
		history.Add(TrackedBundleVersion.Version_0_35_3);
		history.Add(TrackedBundleVersion.Version_0_36_2);
		history.Add(TrackedBundleVersion.Version_0_37_1);
		history.Add(TrackedBundleVersion.Version_0_38_2);
		history.Add(TrackedBundleVersion.Version_1);
		history.Add(TrackedBundleVersion.Version_1_0_1);
		history.Add(TrackedBundleVersion.Version_1_0_3);
		history.Add(TrackedBundleVersion.Version_1_0_2);
		history.Add(TrackedBundleVersion.Version_1_0_4);
		history.Add(TrackedBundleVersion.Version_1_0_5);
		history.Add(TrackedBundleVersion.Version_1_0_6);
		// Version_1_0_8 is never added by name; it enters only through current on the following
		// line. Adding a release therefore means an explicit add here for the outgoing current and
		// a new value for current.
		history.Add(TrackedBundleVersion.Version_1_0_7);
		// last one
		history.Add (current);
	}
}
