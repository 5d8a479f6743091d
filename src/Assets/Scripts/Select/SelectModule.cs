/*
 * Tracks one selected entity plus a flag saying whether a selection is held. Each update clears
 * the selection once the entity no longer tests true, and the end of a game clears it too.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SelectModule : NetModuleBase {
    Entity _selected;
    bool hasSelected;

    /// <summary>
    /// The setter keeps hasSelected in step with the value, so assign through this property rather
    /// than the field whenever the flag must stay correct.
    /// </summary>
    public Entity selected {
        get { return _selected; }
        set {
            _selected = value;
            if(_selected) {
                hasSelected = true;
            }else {
                hasSelected = false;
            }
        }
    }

    protected override void onGameEnd() {
        base.onGameEnd();
        selected = null;
    }

    protected override void update() {
        base.update();
        // The flag is true but the entity tests false, for example after onEntityDead, so the
        // selection is cleared through the property, which also resets the flag.
        if(hasSelected) {
            if(_selected) {
                highlightCircleFollow();
            }else {
                selected = null;
            }
        }
    }

    void highlightCircleFollow() {
        Vector3 _pos = _selected.pos;
        _pos.y = 3f;
    }

    public void onEntityDead(Entity ent) {
        if(ent == _selected) {
            // This writes the field directly and leaves hasSelected true; the next update finds no
            // entity and clears the flag.
            _selected = null;
        }
    }
}
