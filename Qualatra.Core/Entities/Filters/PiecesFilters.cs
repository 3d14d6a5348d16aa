/*
 * PiecesFilters adds piece-type and revisit selections to the period settings inherited from
 * PeriodFilters. It turns them into two outputs: a bracketed text summary and a list of predicate
 * expressions over Piece. SetSummary writes Summary only when IsFiltersApplied holds.
 * GetWhereFiltersArray always starts with a base predicate and then appends one predicate per
 * active criterion. Each predicate reads this filter's properties through `this` when it is
 * evaluated or translated, not when the list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Qualatra.Core.Entities.Filters
{
    /// <summary>
    /// Provides filtering options for searching pieces.
    /// </summary>
    public class PiecesFilters : PeriodFilters
    {
        #region Properties :

        #region Piece type property :

        /// <summary>
        /// Represents piece type
        /// </summary>
        private PieceType pieceType;
        /// <summary>
        /// Gets or set the type of the piece from the list of availables types.
        /// </summary>
        public PieceType PieceType
        {
            get { return this.pieceType; }
            set { this.pieceType = value; }
        }

        #endregion

        #region Revisite property :

        /// <summary>
        /// Represents the revisit filter
        /// </summary>
        private ReVisite reVisite;
        /// <summary>
        /// Gets or set the revisit.
        /// </summary>
        public ReVisite ReVisite
        {
            get { return this.reVisite; }
            set { this.reVisite = value; }
        }

        #endregion

        #endregion

        #region Methods :

        #region Summary methods :

        /// <summary>
        /// Sets the summary.
        /// </summary>
        public override void SetSummary()
        {
            // With no filters applied, the summary is cleared so it does not show stale
            // selections, even if properties are still set.
            if (!this.IsFiltersApplied)
            {
                this.Summary = string.Empty;
                return;
            }

            var summary = new StringBuilder();

            // An Id of zero or less counts as no selection, so such an entry adds nothing to the
            // summary.
            if(this.PieceType != null && this.PieceType.Id > 0)
            {
                summary.AppendFormat("[{0}]", this.PieceType.Label);
            }

            // Start only gives ">= start", end only gives "<= end", and both give "start - end".
            // These checks use the start and end flags without IsPeriodEnabled.
            if(this.IsStartDateEnabled)
            {
                if(this.IsEndDateEnabled)
                {
                    summary.AppendFormat("{0} - {1}", this.StartDate, this.EndDate);
                }
                else
                {
                    summary.AppendFormat(">= {0}", this.StartDate);
                }
            }
            else if(this.IsEndDateEnabled)
            {
                summary.AppendFormat("<= {0}", this.EndDate);
            }

            if(this.ReVisite != null)
            {
                if(this.ReVisite.Id > 0)
                {
                    summary.AppendFormat("[{0}]", this.ReVisite.Label);
                }
            }

            // Segments are joined with no separator, so Trim only removes whitespace at the ends
            // of the text.
            this.Summary = summary.ToString().Trim();
        }

        #endregion

        #region GetWhereFiltersArray method :

        /// <summary>
        /// Gets items filters as array.
        /// </summary>
        /// <returns>The list of filters as expressions.</returns>
        public IList<Expression<Func<Piece, bool>>> GetWhereFiltersArray()
        {
            var expressions = new List<Expression<Func<Piece, bool>>>();

            // This base predicate is added unconditionally, so the list is never empty. It keeps
            // only pieces that are neither synchronized nor flagged IsChrgDechrg.
            Expression<Func<Piece, bool>> basic = p => !p.IsSynchronized && !p.IsChrgDechrg;
            expressions.Add(basic);

            if(this.PieceType != null && this.PieceType.Id > 0)
            {
                Expression<Func<Piece, bool>> pieceType = p => p.Type.Id == this.PieceType.Id;
                expressions.Add(pieceType);
            }

            if(this.ReVisite != null)
            {
                // Id 1 keeps revisited pieces and Id 2 keeps the others. Any other Id adds no
                // predicate, which leaves revisit unfiltered.
                switch(this.ReVisite.Id)
                {
                    case 1:
                        {
                            Expression<Func<Piece, bool>> reVisite = p => p.ReVisit;
                            expressions.Add(reVisite);
                            break;
                        }
                    case 2:
                        {
                            Expression<Func<Piece, bool>> reVisite = p => !p.ReVisit;
                            expressions.Add(reVisite);
                            break;
                        }
                }
            }

            // Date predicates are added only when IsPeriodEnabled is set as well as the start or
            // end flag.
            if(this.IsPeriodEnabled)
            {
                if(this.IsStartDateEnabled)
                {
                    if (this.IsEndDateEnabled)
                    {
                        // Both bounds are inclusive, so a piece dated exactly EndDate passes.
                        Expression<Func<Piece, bool>> period = p => p.Date >= this.StartDate && p.Date <= this.EndDate;
                        expressions.Add(period);
                    }
                    else
                    {
                        Expression<Func<Piece, bool>> period = p => p.Date >= this.StartDate;
                        expressions.Add(period);
                    }
                }
                else if(this.IsEndDateEnabled)
                {
                    Expression<Func<Piece, bool>> period = p => p.Date <= this.EndDate;
                    expressions.Add(period);
                }
            }

            // Entries come back in a fixed order: base, type, revisit, then period.
            return expressions;
        }

        #endregion

        #endregion
    }
}
