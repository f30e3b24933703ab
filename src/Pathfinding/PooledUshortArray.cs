/*
 * Keeps a reusable ushort buffer whose logical Length may be smaller than its backing array; the
 * indexer, Array and Copy throw unless SetWriteable(true) was called first.
 */
using System;
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Util;

namespace Pathfinding
{
	[Pool(100)]
	public class PooledUshortArray
	{
		ushort[] _array;
		
		int _length;

		bool _writeable = false;

		public PooledUshortArray()
		{
			_array = new ushort[0];
		}

		/// <summary>
		/// Reuses the backing array when it is large enough, so capacity 10 then 4 keeps ten slots
		/// with Length 4.
		/// </summary>
		public void SetCapacity (int capacity)
		{
			_length = capacity;
			if (_array.Length < capacity)
			{
				_array = new ushort[capacity];
			}
			Clear ();
		}

		public void Clear()
		{
			Memory.MemSet (_array, (ushort)0, sizeof (ushort));
		}

		void CheckWriteable()
		{
			if (!_writeable)
			{
				throw new Exception("Accessing PooledUShortList out of context!");
            }
		}

		public int Length { get { return _length; } }

		public ushort this[int key]
		{
			get
			{
				CheckWriteable();
				// Only the upper bound is checked; a negative key reaches the array's own check.
				if (key >= Length) throw new IndexOutOfRangeException();
				return _array[key];
			}
			set
			{
				CheckWriteable();
				if (key >= Length) throw new IndexOutOfRangeException();
				_array[key] = value;
			}
		}

		public ushort[] Array
		{
			get
			{
				CheckWriteable();

				return _array;
			}
			set
			{
				CheckWriteable();
				_array = value;
			}
		}

		public void Copy(PooledUshortArray srcReg)
		{
			CheckWriteable();
			// srcReg must also be writeable, since reading its Array checks its own flag.
			this.SetCapacity(srcReg.Length);
			Buffer.BlockCopy(srcReg.Array, 0, _array, 0, srcReg.Length * sizeof(ushort));
		}

		public void SetWriteable(bool p)
		{
			_writeable = p;
		}
	}
}
