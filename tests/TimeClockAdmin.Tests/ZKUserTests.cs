/*
 * Checks ZKUser validation, value equality, deep cloning and the ValuesEqual array helper. Every
 * test starts from the valid user that NewUser builds.
 */
using Galderex.Devices.ZK;
using Xunit;

namespace TimeClockAdmin.Tests;

public class ZKUserTests
{
	private static ZKUser NewUser()
	{
		var user = new ZKUser { ID = "42", Name = "Ann", Privilege = new ZKPrivilege(ZKPrivilegeType.User), Password = "1", TimeZones = new[] { 1, 2 }, Threshold = 3 };
		user.Fingerprints.Add(new ZKFingerprint { Index = 3, Template = "T3", Valid = true, Version = ZKFingerprintVer.VER10 });
		return user;
	}

	[Fact]
	public void ValidateReportsEachBrokenRuleByProperty()
	{
		Assert.True(NewUser().Validate());

		var user = NewUser();
		user.ID = "A1";
		user.Name = new string('x', 51);
		user.Privilege = null;
		Assert.False(user.Validate());
		// Three broken rules give exactly three errors, one naming each property.
		Assert.Equal(3, user.ValidationErrors.Count);
		Assert.Contains(user.ValidationErrors, e => e.Contains("ID"));
		Assert.Contains(user.ValidationErrors, e => e.Contains("Name"));
		Assert.Contains(user.ValidationErrors, e => e.Contains("Privilege"));

		user = NewUser();
		// Eleven digits and zero both fail, while ten nines pass.
		user.ID = "10000000000";
		Assert.False(user.Validate());
		user.ID = "0";
		Assert.False(user.Validate());
		user.ID = "9999999999";
		Assert.True(user.Validate());
	}

	[Fact]
	public void EqualityAndCloneCompareValues()
	{
		var user = NewUser();
		var clone = user.Clone();
		Assert.Equal(user, clone);
		Assert.Equal(user.GetHashCode(), clone.GetHashCode());

		// Changing the clone must leave the original untouched, so Clone copies fingerprints,
		// privilege and time zones rather than sharing them.
		clone.Fingerprints[0].Template = "other";
		Assert.NotEqual(user, clone);
		Assert.Equal("T3", user.Fingerprints[0].Template);

		clone = user.Clone();
		clone.Privilege.AsInt = 14;
		Assert.NotEqual(user, clone);
		Assert.Equal(ZKPrivilegeType.User, user.Privilege.PrivilegeType);

		clone = user.Clone();
		clone.TimeZones[1] = 5;
		Assert.NotEqual(user, clone);
		Assert.Equal(2, user.TimeZones[1]);
	}

	[Fact]
	public void ValuesEqualHandlesNullSides()
	{
		// Two null arrays count as equal; a single null side does not.
		Assert.True(((int[])null).ValuesEqual(null));
		Assert.False(((int[])null).ValuesEqual(new[] { 1 }));
		Assert.False(new[] { 1 }.ValuesEqual(null));
		Assert.True(new[] { 1, 2 }.ValuesEqual(new[] { 1, 2 }));
	}
}
