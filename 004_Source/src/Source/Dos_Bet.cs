/*
 * Reads files with a .bet name whose first eight bytes are "%BET200%" and treats them as having a
 * 512-byte header. Scanning past the header, each 253 byte is recorded as the start offset of the
 * next page. Offsets for 1-based page numbers and page lengths are then computed from that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace KootaKun8
{
	class CDosBet : CWinBes_Base
	{
		internal override bool IsMyName(string fn)
		{
			// Lowercasing first means ".BET" is accepted as well.
			if (Path.GetExtension(fn).ToLower() != ".bet") return false;

			return true;
		}

		protected override int GetHeaderLength()
		{
			if (this.FileData == null) return 0;

			if (!this.FileData.Take(8).Select(c => (char)c).SequenceEqual("%BET200%"))
			{
				return 0;
			}

			return 512;
		}

		public override bool Graphics()
		{
			return false;
		}

		protected override int SetPagePosition()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			PagePositionData.Clear();

			int pg = 0;
			// The offset starts one below the header because it is pre-incremented, so the first
			// byte read is at HeaderLength; reading past the end yields 0 and stops the scan.
			int km = this.HeaderLength - 1;

			do
			{
				byte byt = this.FileData.Skip(++km).FirstOrDefault();
				if (byt == 0) break;
				if (byt == 253)
				{
					pg++;
					PagePositionData.Add(km);
				}
			} while (pg < this.Page());

			return PagePositionData.Count();
		}

		protected override int PagePosition(int pg)
		{

			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			if (pg < 1 || pg > this.Page()) return 0;

			// Pages are numbered from 1, so their offsets are indexed at pg - 1; a page with no
			// recorded offset gives 0.
			return this.PagePositionData.Skip(pg - 1).FirstOrDefault();
		}

		protected override int PageDataLength(int pg)
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;
			if (pg < 1 || pg > this.Page()) return 0;

			int start = this.PagePosition(pg);
			if (start == 0) return 0;

			// The last page runs to FileData.Length + 1. With pages at 512 and 900 in 1200 bytes,
			// page 1 is 388 bytes long and page 2 is 301.
			int next = pg < this.Page() ? this.PagePosition(pg + 1) : this.FileData.Length + 1;
			if (next == 0) return 0;

			return next - start;
		}

		protected override int ReadPosition()
		{
			return -1;
		}

		private List<int> PagePositionData = new List<int>();
	}
}
