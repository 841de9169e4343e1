/*
 * Maps an angle in degrees to a Direction, with eight-way, four-way and left/right variants. The
 * bucket order shows angles are measured counterclockwise from the right: 0 is Right and 90 is Up.
 */
using UnityEngine;

namespace Game{
// 8方向
public enum Direction
{
    Up,
    UpRight,
    Right,
    DownRight,
    Down,
    DownLeft,
    Left,
    UpLeft,
}


public static class DirectionHelper{

    public static Direction GetDirection(float angle)
    {
        // Adding half a 45-degree sector centres each sector on its direction, so raw angles from
        // -22.5 up to 22.5 land in Right; for example 100 becomes 122.5, which falls in [90,135)
        // and gives Up.
        angle += 22.5f;
        // 正規化
        angle = angle%360;
        // C# % keeps the sign of the dividend, so -30 becomes -7.5 after the shift and needs +360
        // to reach 352.5, which falls in [315,360) and gives DownRight.
        if(angle < 0){
            angle += 360;
        }
        
        if(0 <= angle && angle < 360/8*1){
            return Direction.Right;
        }
        if(360/8*1 <= angle && angle < 360/8*2){
            return Direction.UpRight;
        }
        if(360/8*2 <= angle && angle < 360/8*3){
            return Direction.Up;
        }
        if(360/8*3 <= angle && angle < 360/8*4){
            return Direction.UpLeft;
        }
        if(360/8*4 <= angle && angle < 360/8*5){
            return Direction.Left;
        }
        if(360/8*5 <= angle && angle < 360/8*6){
            return Direction.DownLeft;
        }
        if(360/8*6 <= angle && angle < 360/8*7){
            return Direction.Down;
        }
        if(360/8*7 <= angle && angle < 360/8*8){
            return Direction.DownRight;
        }
        // Fallback when no range matched, for example a NaN angle, whose comparisons are all
        // false.
        return Direction.Right;
    }
    
    public static Direction GetDirection4(float angle)
    {
        // The same scheme with 90-degree sectors: 300 becomes 345, which falls in [270,360) and
        // gives Down.
        angle += 45;
        // 正規化
        angle = angle%360;
        if(angle < 0){
            angle += 360;
        }
        
        if(0 <= angle && angle < 360/4*1){
            return Direction.Right;
        }
        if(360/4*1 <= angle && angle < 360/4*2){
            return Direction.Up;
        }
        if(360/4*2 <= angle && angle < 360/4*3){
            return Direction.Left;
        }
        if(360/4*3 <= angle && angle < 360/4*4){
            return Direction.Down;
        }
        return Direction.Right;
    }

    
    public static Direction GetDirectionLeftRight(float angle)
    {
        
        // No normalization here, so only [90,270) gives Left; -10 and 400 both give Right.
        if(angle < 90 || 270 <= angle){
            return Direction.Right;
        }
        
        return Direction.Left;
    }
    
    
    
    
    
    
}

}
