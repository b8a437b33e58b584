/*
 * Supplies a fixed 177 by 536 tile size to GroundAbstract.
 */
using UnityEngine;

public class BaseGround : GroundAbstract
{
	public override Vector2 TILE_SIZE{ get{ return new Vector2(177, 536); }}

}
