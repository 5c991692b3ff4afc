/*
 * Lists the skill kinds, numbered from 0 in the order written.
 */
namespace PlayData {
	public enum SkillType {
		Boost,
		Bomber,
		Surfer,
		HiBoost,
		Ghost,
	}
}
