/*
 * Enums for trigger kinds, user location and client platform.
 */
namespace Photon.MmoDemo.Common
{
	public enum TriggerType
	{
		Invalid = -1,
		Interior,
		Town,
	};

	public enum UserStatus
	{
		Transient,
		InTown,
		InDungeon
	};
	
	public enum Platform
	{
		General,
		iOS,
		Android
	}
}
