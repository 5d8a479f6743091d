/*
 * Shows a text bubble that follows an entity on screen and turns half transparent when a player
 * stands under it. setText sizes the background to the label and stores the half extents that
 * update uses to build the overlap box, so the box is only meaningful after setText has run.
 */
using UnityEngine;

public class BobTip : MyPanel 
{
	[HideInInspector]public Vector2 adjustPos;
	public bool isDead = false;
	public UILabel label;
    public UISprite background;
	public UISprite arrow;
	public GameObject targetObj = null;

	public Entity ent;

	PlayerInfo[] playerInfos;

	public string settingText;
	float bobHeight = 0f;
	float bobWeight = 0f;

	/// <summary>
	/// Background width is the label width times its scale plus 24, and height plus 32; the halves
	/// are kept for the overlap box.
	/// </summary>
	public void setText(string text)	// 根據文字決定長、寬
	{
        label.text = getStr(text);
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(label.transform);
        Vector3 lossyScale = background.transform.localScale;
        lossyScale.x = b.size.x * label.transform.localScale.x + 24f;
        lossyScale.y = b.size.y * label.transform.localScale.y + 32f;
        background.transform.localScale = lossyScale;
		bobWeight = lossyScale.x / 2;
		bobHeight = lossyScale.y / 2;
		settingText = text;
	}

	protected override void start()
    {
        label.depth = 40;
        background.depth = 39;
		arrow.depth = 39;

        playerInfos = myGame.playerInfos;
    }
	protected override void update() {
		if(isDead)
			return;	// entity dead
        if (ent == null)
            return;
		// The entity position plus adjustPos is raised one world unit before being projected to
		// screen.
		transform.localPosition = Camera.main.WorldToScreenPoint((Vector3)(ent.pos + adjustPos) + new Vector3(0, 1, 0));

		// change background transparency
		float xLeft = transform.localPosition.x - bobWeight;
		float xRight = transform.localPosition.x + bobWeight;
		// The box reaches three half heights below the centre and one above, so with y 300 and
		// bobHeight 20 it spans 240 to 320 and catches players just beneath the bubble.
		float yDown = transform.localPosition.y - bobHeight*3;
		float yUp = transform.localPosition.y + bobHeight*1;

		// The first player found inside makes the bubble translucent and ends the loop; otherwise
		// it ends white, and with no players the colour is left unchanged.
		for(int i=0 ; i<playerInfos.Length ; i++)
		{
			float pX =  Camera.main.WorldToScreenPoint(playerInfos[i].ent.pos).x;
			float pY =  Camera.main.WorldToScreenPoint(playerInfos[i].ent.pos).y;

			if(xLeft < pX && pX < xRight && yDown < pY && pY < yUp)
            {
                background.color = new Color(1, 1, 1, 0.5f);
                break;
            }
            background.color = Color.white;
		}
    }
}
