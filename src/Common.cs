using UnityEngine;

/// <summary>
/// Battle effects shown on the characters. A status effect's object is kept in the character's
/// status_effect, under the id used there (attribute-bound effects fold the attribute into it), and
/// DestroyStatusEffect removes that object from the scene; the caller drops the entry.
/// </summary>
public class Common
{
	/// <summary>
	/// Seconds a skill animation stays up: the hit lands 1.5 s after it starts.
	/// </summary>
	private const float k_SkillAnimationTime = 1.5f;
	private const float k_FlashTime = 0.2f;

	/// <summary>
	/// Destroys the effect object kept under id; the entry stays, so callers may loop over the keys.
	/// </summary>
	public static void DestroyStatusEffect(MonsterStats monster, int id)
	{
		GameObject effect;
		if (monster.status_effect.TryGetValue(id, out effect) && effect != null) {
			Object.Destroy(effect);
		}
	}

	public GameObject DisplayStatusEffectAnimation(MonsterStats target, Skill skill, bool isAvatar = false)
	{
		return DisplayStatusEffectAnimation(target, skill.status_effect.status_effect_id, skill.attribute, isAvatar);
	}

	/// <summary>
	/// Shows the effect's picture on the character (its parent object) and returns it. Player
	/// monsters (isAvatar) and enemies show it alike.
	/// </summary>
	public GameObject DisplayStatusEffectAnimation(MonsterStats target, int statusEffectId, int attribute, bool isAvatar = false)
	{
		Skill skill = new Skill();
		skill.attribute = attribute;
		skill.status_effect = new StatusEffect();
		skill.status_effect.status_effect_id = statusEffectId;

		GameObject effect = AddEffect(target.parent, "StatusEffect" + statusEffectId);
		effect.AddComponent<UITexture>().mainTexture = Resources.Load(skill.TextureSkillEffect) as Texture2D;
		return effect;
	}

	/// <summary>
	/// The skill's animation on the target under effectHolder; with no target (a range skill) it
	/// covers all enemies, with no skill it is a plain hit.
	/// </summary>
	public void DisplaySkillAnimationOnEnemy(GameObject effectHolder, Skill skill, MonsterStats target)
	{
		GameObject effect = AddEffect(effectHolder, skill != null ? "SkillEffect" + skill.skill_id : "HitEffect");
		if (target != null && target.parent != null) {
			effect.transform.position = target.parent.transform.position;
		}
		if (skill != null) {
			effect.AddComponent<UITexture>().mainTexture = Resources.Load(skill.Icon) as Texture2D;
		}
		Object.Destroy(effect, k_SkillAnimationTime);
	}

	/// <summary>
	/// A short white flash over the screen as an enemy strikes.
	/// </summary>
	public void DisplayFlashAnimation()
	{
		GameObject flash = AddEffect(null, "Flash");
		flash.AddComponent<UITexture>().color = Color.white;
		Object.Destroy(flash, k_FlashTime);
	}

	private static GameObject AddEffect(GameObject parent, string name)
	{
		GameObject effect = new GameObject(name);
		if (parent != null) {
			effect.transform.parent = parent.transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
		}
		return effect;
	}
}
