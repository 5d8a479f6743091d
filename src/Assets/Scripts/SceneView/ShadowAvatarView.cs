/*
 * Shows a shadow avatar as a copy of its owning player. At start it clones the owner's hero skin,
 * name and following elves, and points each clone at the avatar. Each frame it mirrors the owner's
 * soul level on the name effect. Everything depends on the owner being a Player; otherwise no
 * model, name or elves are set up.
 */
using UnityEngine;
using System;

public class ShadowAvatarView : CreatureView {
	Player masterPlayer;
	ShadowAvatar shadowAvatar;
	public MeshRenderer userName;
	public TextMesh userNameText;
	PlayerInfo playerInfo;

	protected Color selfTextColor = new Color(1, 1, 1);

	public TextMesh userNameTextMesh;

	public AtkBuffDisplay userNameEffect;


	protected override void start() {
		base.start();
		shadowAvatar = target as ShadowAvatar;
		masterPlayer = shadowAvatar.owner as Player;
		setupCharacter();
		// masterPlayer is tested as a Unity object, so an owner that is null or not a Player skips
		// all setup.
		if(masterPlayer) {
			playerInfo = masterPlayer.playerInfo;
			userNameText.text = playerInfo.userName;
			// Each owner elf except scroll_darkBall is cloned at the avatar's position. The clone
			// is stored at the same index in the avatar's elf list, keeping slots aligned with the
			// owner's list.
			for(int i = 0;i < masterPlayer.buffSub.elfFollowList.Length;i++) {
				ElfFollow e = masterPlayer.buffSub.elfFollowList[i];
				if(e==null) {
					continue;
				}
				if(e.buffName.Equals("scroll_darkBall")) {
					continue;
				}
				GameObject go=(GameObject)Instantiate(e.gameObject, shadowAvatar.pos, Quaternion.identity);
				ElfFollow follow = go.GetComponent<ElfFollow>();
				if(follow != null) {
					MyWorld.add(follow);
					follow.target = shadowAvatar;
					
					follow.jumpToTarget();
					shadowAvatar.buffSub.elfFollowList[i] = follow;
				}
			}
		}
	}

	private void setupCharacter() {
		if(!masterPlayer) return;
		GameObject prefab = masterPlayer.heroData.getPrefab(masterPlayer.playerInfo.skinIndex);

		if(prefab == null) {
			return;
		}
		GameObject cpObj = (GameObject)Instantiate(prefab);
		cpObj.transform.parent = transform;
		cpObj.transform.localPosition = Vector3.zero;
		cpObj.AddComponent<SpriteDepthController>();
		charAnim = cpObj.GetComponent<CharacterAnimAdapter>();
		sprites = charAnim.sprites;
		charAnim.setActTimer(shadowAvatar.actTimer);
	}

	protected override void update() {
		base.update();
		if(userNameEffect && masterPlayer) {
			userNameEffect.setEffectLevel(masterPlayer.soulAccLevel);
		}
	}
}
