/*
 * Fills a skill request's target from the pointer according to the skill's cast way, and returns
 * false only when an entity target is required but none is hit.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CastTargetSelector : NetModuleBase
{
    public bool select(UseSkillRequest request)
    {
        switch(request.skill.castWay)
        {
            case CastWay.Pos:
                request.pos = myGame.world.raycastFloor();
                break;
            case CastWay.Dir:
                Vector2 aim = myGame.world.raycastFloor();
                // The aim point is lowered by 0.4 before the direction is taken from the local
                // player, and the vector is left unnormalized.
                aim.y -= 0.4f;
                request.dir = aim - myGame.player.pos;
                break;
            case CastWay.Target:
                AssetsPoint target = myGame.world.raycastEntity() as AssetsPoint;
                if (!target) { return false; }
                request.target = target;
                break;
            case CastWay.Self:
                break;
        }
        
        return true;
    }
}
