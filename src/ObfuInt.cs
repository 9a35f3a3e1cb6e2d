/*
 * Keeps an int as a random nonce plus an offset whose sum is the value, drawing a new nonce on
 * every assignment or addition. Both + operators change the left operand in place and return that
 * same object.
 */
using System;

public class ObfuInt
{
	public ObfuInt(int v)
	{
		Shuffle(v);
	}
	private static Random random = new Random(DateTime.Now.TimeOfDay.Seconds);
	private int nonce;
	private int offset;
	
	public int  Value 
	{
        get
        {
            int v = nonce + offset;
            return v;
        }
		set
		{
			Shuffle(value);
		}
	}
	 void Shuffle()     
	{
		Shuffle(nonce + offset);
	}
	
	void Shuffle(int realVal)     
	{
		nonce = random.Next(-1000000, 1000000);
		offset = realVal - nonce;
	}
	#region implicit  
	public static implicit operator  int (ObfuInt oi)
	{
        return oi.Value;
	}
	public static implicit operator  ObfuInt(int i)
	{
		return new ObfuInt(i);
	}
	public static ObfuInt operator +(ObfuInt o1,ObfuInt o2)
	{
		o1.Shuffle(o1.Value + o2.Value);
		return o1;
	}
	public static ObfuInt operator +(ObfuInt o, int i)
	{
		o.Shuffle(o.Value + i);
		return o;
	}
	#endregion
}
