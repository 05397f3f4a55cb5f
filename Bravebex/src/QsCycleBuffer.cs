/*
 * Holds bytes in one growable array with a read position and a write end. Writes append at
 * writeSize and grow the array when space runs short, while reads, peeks and skips advance from
 * readIndex. Despite the name it never wraps around: space before readIndex is reclaimed only by
 * CompactBuffer or ResetBuffer. Every public method except GetEmptyLength takes lockObject, so one
 * thread can write while another reads. Allocate is the only way to build one, because the
 * constructor is private.
 */
using UnityEngine;

public class QsCycleBuffer  {
	byte[] buf;
	/// <summary>
	/// Unread data lies in buf from readIndex up to writeSize; both values only grow until a
	/// compaction or reset.
	/// </summary>
	int readIndex = 0;

	int capacity;
	int writeSize = 0;

	private readonly object lockObject = new object();

	private QsCycleBuffer( int capacity) {
		buf = new byte[capacity];
		this.capacity = capacity;
	}

	public static QsCycleBuffer Allocate(int capacity) {
		return new QsCycleBuffer(capacity);
	}

	// 获取可写空间
	public int GetEmptyLength() {
		return this.capacity - this.writeSize;
	}

	// 获取可读空间
	public int GetBufferLength() {
		lock (lockObject) {
			return this.writeSize - this.readIndex;
		}
	}

	public void CompactBuffer() {
		lock (lockObject) {
			// Data moves only once more than 1024 bytes have been consumed, so small reads don't
			// each cause a copy; e.g. readIndex 2000 and writeSize 2500 move 500 bytes to the
			// front and leave writeSize 500.
			if (readIndex > 1024) {

				for (int i = this.readIndex; i < this.writeSize; i++) {
					this.buf [i - readIndex] = this.buf [i];
				}

				this.writeSize = this.writeSize - this.readIndex;
				this.readIndex = 0;
			}
		}
	}

	public void ResetBuffer() {
		lock (lockObject) {
			this.readIndex = 0;
			this.writeSize = 0;
		}
	}

	// 增加buffer大小
	private void IncreaseBuffer(int increaseSize) {
		int newCapacity = this.capacity ;
		// Growth is 20% of the old capacity plus the shortfall; e.g. capacity 1000 with 100 free
		// and 300 to write gives 1000 + 200 + 200 = 1400.
		newCapacity += this.capacity * 20 / 100;
		newCapacity += increaseSize;
		System.Array.Resize(ref this.buf, newCapacity);
		this.capacity = newCapacity;
	}

	// 写入指定长度的字节到buffer
	public void WriteBytes (byte[] bytes, int length) {
		lock (lockObject) {
			if (length > GetEmptyLength()) {
				IncreaseBuffer(length - GetEmptyLength());
			}
			System.Array.Copy(bytes, 0, this.buf, this.writeSize, length);
			this.writeSize += length;
		}
	}

	// 读取buffer内容到指定字节数组中
	public bool ReadBytes(byte[] bytes, int length) {
		lock (lockObject) {

			if (length <= 0) {
				return false;
			}

			// A request larger than what is readable is cut down, e.g. 10 asked with 4 readable
			// copies 4; true only means length was positive.
			if (this.readIndex + length > this.writeSize) {
				length = this.writeSize - this.readIndex;
			}

			System.Array.Copy(this.buf, this.readIndex, bytes, 0, length);
			this.readIndex += length;

			return true;
		}
	}

	// 查看buffer内容到指定字节数组中
	public bool AccessBytes(byte[] bytes, int length) {
		lock (lockObject) {

			if (length <= 0) {
				return false;
			}

			if (this.readIndex + length > this.writeSize) {
				length = this.writeSize - this.readIndex;
			}

			// This uses the same clamping as ReadBytes, but readIndex stays put, so the same bytes
			// can be read again.
			System.Array.Copy(this.buf, this.readIndex,  bytes, 0, length);

			return true;
		}
	}

	// 跳过buffer内容
	public bool SkipBytes(int length) {
		lock (lockObject) {

			if (length <= 0) {
				return false;
			}

			if (this.readIndex + length > this.writeSize) {
				length = this.writeSize - this.readIndex;
			}

			this.readIndex += length;

			return true;
		}
	}
}
