using System.Linq;
using UnityEngine;

public class FreeCellDealer
{
		/// <summary>
		/// Masks the generator state to 31 bits.
		/// </summary>
		private const   uint RMAX32 = 0x7fffffff;
		private int m_seed = 0;
		public int[] m_cards = new int[52];
    
		public FreeCellDealer(int seed)
		{
				m_seed = seed;
        
				fillDeck();
				shuffle();
		}
    
		private void fillDeck()
		{
				int i = 0;
				for (int v = 0; v < 13; ++v) 
				{
						for (int s = 0; s < 4; ++s) 
						{
								// A card packs its rank 0 to 12 in the low four bits and its suit
								// 0 to 3 in bits 4 and 5.
								m_cards[i++] = v | (s << 4);
						}
				}
		}
    
		// Implements the MS RAND algorithm, based on the seed.
		private void shuffle()
		{
				int seed = m_seed;
        
				int i = 52;
				while (i > 0) 
				{
						// Linear congruential step; the bits from 16 upward pick the slot, always
						// less than the count of cards left.
						seed = (int)((seed * 214013L + 2531011L) & RMAX32);
            
						// Take random seed, MOD by elements left in deck, goes into random card from that position.
						int j = ((seed>>16) % i);
            
						--i;
            
						// Swap two cards
						int t = m_cards[i];
						m_cards[i] = m_cards[j];
						m_cards[j] = t;
				}
		}
    
		public void display()
		{
				int iInOneLine = 0;
				Debug.Log ("GAME #" + m_seed);
				string str = string.Empty;
				// The deck is listed from the last index down.
				for (int i = 51; i >=0; i--) 
				{
						str += "A23456789TJQK"[m_cards[i] & 15].ToString();
						str += "CDHS"[m_cards[i] >> 4].ToString();
						str += " ";
            
						++iInOneLine;
						if(iInOneLine > 26)//To let the output result looks better.
						{
								str += "\n";
								iInOneLine = 0;
						}
				}
				Debug.Log (str);
		}
}
