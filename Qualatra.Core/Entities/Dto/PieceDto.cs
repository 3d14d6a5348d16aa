/*
 * Data holder for a whole document: a date, a label, its type, its party and its detail lines,
 * plus header totals, discount, stamp, net, payment, remaining amount and three balance figures.
 * The only logic is the constructor, which prepares an empty detail list.
 */
using System;
using System.Collections.Generic;

namespace Qualatra.Core.Entities.Dto
{
    public class PieceDto
    {
		/// <summary>
		/// Details starts as an empty list so callers can add lines without a null check. Its
		/// setter is public, so assigning null would undo that.
		/// </summary>
		public PieceDto()
		{
			Details = new List<PieceDetailDto>();
		}
		public int Id { get; set; }
		public int PieceOrigKey { get; set; }
		public DateTime Date { get; set; }
		public string Label { get; set; }
		public PieceTypeDto Type { get; set; }
		public Tiers Tiers { get; set; }
		public IList<PieceDetailDto> Details { get; set; }
		/// <summary>
		/// Header totals are stored, not computed from Details, so they only match the lines if the
		/// caller keeps them in sync.
		/// </summary>
		public decimal TotalHtInit { get; set; }
		public decimal Rist { get; set; }
		public double RistPourcent { get; set; }
		public decimal RistTtc { get; set; }
		public decimal TotalHt { get; set; }
		public decimal TotalTva { get; set; }
		public decimal TotalTtc { get; set; }
		public decimal Timbre { get; set; }
		public decimal Net { get; set; }
		public decimal Versement { get; set; }
		public decimal Reste { get; set; }

		public DateTime PieceDateTime { get; set; }

		public decimal AncienSolde { get; set; }

		public decimal SoldeGlobal { get; set; }

		public decimal NouveauSolde { get; set; }

		public bool IsChrgDechrg { get; set; }
		public bool Revisit { get; set; }
		public string Motif { get; set; }
	}
}
