/*
 * Growable byte buffer that appends primitives, strings and lists in order and reads them back
 * through a single cursor. Its bytes can be saved to, or loaded from, a file under
 * Application.persistentDataPath. Values must be read in exactly the order and types they were
 * written. Reading past the end yields zero bytes instead of failing, so a missing or empty file
 * reads as all zeros. Multi-byte values go through BitConverter, so their byte order follows the
 * platform.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

public class BufferSonic
{
	/// <summary>
	/// Raw contents. Load replaces the list wholesale and Clear empties it.
	/// </summary>
	private   List<byte> mData = new List<byte>();
	/// <summary>
	/// Index of the next byte ReadByte returns. Only reads and Clear move it.
	/// </summary>
	private   int mReadPos = 0;
	
	public BufferSonic()
	{
	}
	
	public void Clear()
	{
		mData.Clear ();
		mReadPos = 0;
	}
	
	public bool Empty()
	{
		return mData.Count == 0;
	}
	
	public void WriteByte(byte b)
	{
			mData.Add(b);
	}
	
	public void WriteBool(bool b)
	{
		byte[] result = BitConverter.GetBytes(b);
		WriteByte (result [0]);
	}
	
	public void WriteShort(short s)
	{
		byte[] result = BitConverter.GetBytes(s);
		WriteByte (result [0]);
		WriteByte (result [1]);
	}
	
	public void WriteInt(int i)
	{
		byte[] result = BitConverter.GetBytes(i);
		WriteByte (result [0]);
		WriteByte (result [1]);
		WriteByte (result [2]);
		WriteByte (result [3]);
	}
	
	public void WriteLong(long l)
	{
		byte[] result = BitConverter.GetBytes(l);
		WriteByte (result [0]);
		WriteByte (result [1]);
		WriteByte (result [2]);
		WriteByte (result [3]);
		WriteByte (result [4]);
		WriteByte (result [5]);
		WriteByte (result [6]);
		WriteByte (result [7]);
	}
	
	/// <summary>
	/// Layout is a 4-byte length followed by one byte per char, each char cast to byte. ReadString
	/// walks the same layout.
	/// </summary>
	public void WriteString(string str)
	{
		int length = str.Length;
		WriteInt (length);
		for (int i=0; i<length; i++) 
		{
			WriteByte((byte)str[i]);
		}
	}

	/// <summary>
	/// Layout is a 4-byte count followed by each value in 4 bytes, so [7, 9] takes 12 bytes.
	/// </summary>
	public void WriteIntVector(List<int> vec)
	{
		WriteInt (vec.Count);
		for (int i=0; i<vec.Count; i++) 
		{
			WriteInt (vec[i]);
		}
	}

	public void WriteStringVector(List<string> vec)
	{
		WriteInt (vec.Count);
		for (int i=0; i<vec.Count; i++) 
		{
			WriteString (vec[i]);
		}
	}
	
	public byte ReadByte()
	{
		// Past the end this returns 0 without advancing. A ReadInt on an empty buffer therefore
		// gives 0, and a ReadString gives an empty string.
		if (mReadPos >= mData.Count) 
		{
			return 0;
				}
		byte b = mData [mReadPos];
		mReadPos++;
		return b;
	}
	
	public bool ReadBool()
	{
		byte b0 = ReadByte ();
		byte[] bytes = new byte[1] { b0 };
		bool b = BitConverter.ToBoolean (bytes, 0);
		
		return b;
	}
    
	public short ReadShort()
	{
		byte b0 = ReadByte ();
		byte b1 = ReadByte ();
		byte[] bytes = new byte[2] { b0, b1 };
		short s = BitConverter.ToInt16 (bytes, 0);
		
		return s;
	}
	
	public int ReadInt()
	{
		byte b0 = ReadByte ();
		byte b1 = ReadByte ();
		byte b2 = ReadByte ();
		byte b3 = ReadByte ();
		byte[] bytes = new byte[4] { b0, b1, b2, b3 };
		int i = BitConverter.ToInt32 (bytes, 0);
		
		return i;
	}
	
	public long ReadLong()
	{
		byte b0 = ReadByte ();
		byte b1 = ReadByte ();
		byte b2 = ReadByte ();
		byte b3 = ReadByte ();
		byte b4 = ReadByte ();
		byte b5 = ReadByte ();
		byte b6 = ReadByte ();
		byte b7 = ReadByte ();
		byte[] bytes = new byte[8] { b0, b1, b2, b3, b4, b5, b6, b7 };
		long l = BitConverter.ToInt64 (bytes, 0);
		
		return l;
	}
	
	public string ReadString()
	{
		string str = string.Empty;
		int length = ReadInt ();
		for (int i=0; i<length; i++) 
		{
			str += (char)ReadByte();
				}
		
		return str;
	}

	public List<int> ReadIntVector()
	{
		List<int> vec = new List<int> ();
		int n = ReadInt ();
		for (int i=0; i<n; i++) 
		{
			vec.Add(ReadInt());
				}
		
		return vec;
	}

	public List<string> ReadStringVector()
	{
		List<string> vec = new List<string> ();
		int n = ReadInt ();
		for (int i=0; i<n; i++) 
		{
			vec.Add(ReadString());
		}
		
		return vec;
	}
	
	public void Save(string fileName)
	{
		// For "record/12.adv" the split gives two parts, so persistentDataPath/record/ is created
		// before writing. A name without a slash is written straight into persistentDataPath.
		string[] s = fileName.Split('/');
		if (s.Length >= 2) 
		{
			string path = Application.persistentDataPath + "/";
			for (int i=0; i<s.Length-1; i++) 
			{
				path += s[i] + "/";
				if(!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}
		}

		string dataPath = Application.persistentDataPath + "/" + fileName;
		File.WriteAllBytes (dataPath, mData.ToArray ());
	}
	
	public void Load(string fileName)
	{
		string dataPath = Application.persistentDataPath + "/" + fileName;
		// A missing file leaves the buffer untouched. The read position is not reset in either
		// case.
		if (File.Exists (dataPath)) {
			mData = new List<byte> (File.ReadAllBytes (dataPath));
				}
	}

	public void DelDir(string dirName)
	{
		// Path handling matches Save, relative to persistentDataPath.
		DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + dirName);   
		DeleteDirs(di);
	}

	//del dir or file.  
	private void DeleteDirs(DirectoryInfo dirs)
	{
		// A directory that does not exist is a no-op, so DelDir on a missing folder does nothing.
		if (dirs==null || !dirs.Exists) 
		{
			return;
		}


		// Subdirectories are emptied and removed first, then the files. DirectoryInfo.Delete()
		// without recursion only removes an empty directory.
		DirectoryInfo[] chidDires =  dirs.GetDirectories() ;  
		if(chidDires!=null)
		{   
			for (int i = 0; i < chidDires.Length; i++) 
			{
				if(chidDires[i]!=null) 
				{
					DeleteDirs(chidDires[i]);
				}               
			} 
			chidDires=null; 
		} 

		FileInfo[] chidFiles =  dirs.GetFiles() ;
		if(chidFiles!=null)
		{   
			for (int i = 0; i < chidFiles.Length; i++) 
			{
				if(chidFiles[i]!=null) 
				{
					chidFiles[i].Delete();
					chidFiles[i] = null;
				}            
			} 
			chidFiles=null; 
		}

		dirs.Delete();
	}
}
