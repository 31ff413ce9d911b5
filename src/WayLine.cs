/*
 * Describes one line on a hexagon tile: the two sides it joins (0 to 5), a flag for each end, and
 * a texture index.
 */
using UnityEngine;

public class WayLine
{
	public int x; //З якої сторони
	public int y; //До якої сторони
	public bool sideX; //Повертаємо °
	public bool sideY; //Повертаємо °
    public int textureID; //Кольоровий мешик

    public WayLine(int from, int to, bool sideX, bool sideY, int texture)
	{
		x = from;
		y = to;
		this.sideX = sideX;
		this.sideY = sideY;
        textureID = texture;
	}
    public void TurnCW(int count)
    {
        // Wraps clockwise, so side 4 turned by 3 becomes 1.
        x = (x + count) % 6;
        y = (y + count) % 6;
    }
    public WayLine Copy()
	{
		return new WayLine(x, y, sideX, sideY, textureID);
	}
}
