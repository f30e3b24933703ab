/*
 * A queue that drops its oldest items after each Enqueue so at most Size remain. Enqueue hides the
 * base method rather than overriding it.
 */
using System.Collections.Generic;

public class FixedSizedQueue<T> : Queue<T>
{
	private readonly object syncObject = new object();
	public FixedSizedQueue(int size)
	{
		Size = size;
	}
	public int Size { get; private set; }
 
	public new void Enqueue(T obj)
	{
		base.Enqueue(obj);
		lock (syncObject)
		{
			while (Count > Size)
			{
				Dequeue();
			}
		}
	}
}
