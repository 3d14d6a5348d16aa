/*
 * Keeps an order-status choice on top of the inherited date range and turns that state into either
 * a display text or a list of query conditions over Piece. SetSummary writes Summary from
 * IsFiltersApplied, the status and the start and end flags. GetWhereFiltersArray builds
 * independent lambdas that callers can apply one by one. Both methods read the same inherited
 * flags and dates, but only the conditions also require IsPeriodEnabled. Summary changes only when
 * SetSummary runs, so it must be called again after the filter state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities.Filters
{
    /// <summary>
    /// Filter for customer orders: delivered/pending status plus the inherited date range.
    /// </summary>
    public class CmdsFilters: PeriodFilters
    {
        private CmdStatus _cmdStatus;
        /// <summary>
        /// Null is allowed: both methods check it before reading Id, and a null status adds neither
        /// summary text nor a condition.
        /// </summary>
        public CmdStatus CmdStatus { get => _cmdStatus; set => _cmdStatus = value; }

        public override void SetSummary()
        {
            // When IsFiltersApplied is false, Summary becomes empty whatever the status or date
            // flags hold.
            if (IsFiltersApplied)
            {
                var sb = new StringBuilder();

                // As with ChargFilters, a null status or an Id of 0 or less adds no "Status:"
                // prefix.
                if (CmdStatus != null && CmdStatus.Id > 0)
                {
                    sb.AppendFormat("Status: {0} - ", CmdStatus.Label);
                }

                // With status Id 1 and only the start enabled, the text reads "Status: X - à
                // partir du: " followed by StartDate. With neither date enabled, it reads "Status:
                // X -" once trimmed.
                if (IsStartDateEnabled)
                {
                    if (IsEndDateEnabled)
                    {
                        sb.AppendFormat("Du: {0} Au: {1}", StartDate, EndDate);
                    }
                    else
                    {
                        sb.AppendFormat("à partir du: {0}", StartDate);
                    }
                }
                else
                {
                    if (IsEndDateEnabled)
                    {
                        sb.AppendFormat("avant du: {0}", EndDate);
                    }
                }

                // Trim removes the trailing space left by "Status: X - " when there is no date
                // part.
                Summary = sb.ToString().Trim();
            }
            else
            {
                Summary = string.Empty;
            }
        }

        /// <summary>
        /// Returns separate conditions. The first two are always present, so an empty filter still
        /// restricts results to synchronized pieces whose Type.Id is 12.
        /// </summary>
        public IList<Expression<Func<Piece, bool>>> GetWhereFiltersArray()
        {
            // The list holds two to four lambdas: the two fixed ones, at most one status lambda
            // and at most one date lambda.
            var criterias = new List<Expression<Func<Piece, bool>>>();
            // The parameter object is shared by the first two lambdas, which is valid because each
            // Lambda call binds it separately.
            var p = Expression.Parameter(typeof(Piece), "p1");
            // Only pieces whose IsSynchronized is true pass.
            criterias.Add(Expression.Lambda<Func<Piece, bool>>(Expression.Property(p, typeof(Piece).GetMethod("get_IsSynchronized")), p));
            // Reads Type.Id directly. The condition assumes every Piece has a non-null Type when
            // evaluated in memory.
            criterias.Add(Expression.Lambda<Func<Piece, bool>>(Expression.Equal(Expression.Property(Expression.Property(p, typeof(Piece).GetMethod("get_Type")), typeof(PieceType).GetMethod("get_Id")), Expression.Constant((int)Constants.EnumPieceType.CommandeClient)), p));

            // Id 1 keeps delivered orders (IsLivree), Id 2 keeps pending ones (not IsLivree), and
            // any other Id applies no status condition.
            if (CmdStatus != null)
            {
                switch (CmdStatus.Id)
                {
                    case 1:
                        p = Expression.Parameter(typeof(Piece), "p2");
                        criterias.Add(Expression.Lambda<Func<Piece, bool>>(Expression.Property(p, typeof(Piece).GetMethod("get_IsLivree")), p));
                        break;
                    case 2:
                        p = Expression.Parameter(typeof(Piece), "p2");
                        // Expression.Not on a bool property is a logical negation, so this keeps
                        // pieces whose IsLivree is false.
                        criterias.Add(Expression.Lambda<Func<Piece, bool>>(Expression.Not(Expression.Property(p, typeof(Piece).GetMethod("get_IsLivree"))), p));
                        break;
                }
            }

            // Dates are ignored unless IsPeriodEnabled is set. The bounds are inclusive and read
            // live from this instance through Expression.Constant(this).
            if (IsPeriodEnabled)
            {
                // The nested checks pick exactly one of three shapes, or none when neither flag is
                // set, so dates never add more than one lambda.
                if (IsStartDateEnabled)
                {
                    if (IsEndDateEnabled)
                    {
                        p = Expression.Parameter(typeof(Piece), "p3");

                        // Both bounds sit in one AndAlso lambda. DateTime comparison includes the
                        // time of day, so an EndDate at midnight excludes pieces dated later that
                        // same day.
                        criterias.Add(Expression.Lambda<Func<Piece, bool>>(
                            Expression.AndAlso(
                                Expression.GreaterThanOrEqual(
                                    Expression.Property(p, typeof(Piece).GetMethod("get_Date")),
                                    Expression.Property(Expression.Constant(this), typeof(PeriodFilters).GetMethod("get_StartDate")),
                                    false,
                                    typeof(DateTime).GetMethod("op_GreaterThanOrEqual", new[] { typeof(DateTime), typeof(DateTime) })
                                ),
                                Expression.LessThanOrEqual(
                                    Expression.Property(p, typeof(Piece).GetMethod("get_Date")),
                                    Expression.Property(Expression.Constant(this), typeof(PeriodFilters).GetMethod("get_EndDate")),
                                    false,
                                    typeof(DateTime).GetMethod("op_LessThanOrEqual", new[] { typeof(DateTime), typeof(DateTime) })
                                )
                            ), p));
                    }
                    else
                    {
                        // Start only: a piece dated exactly StartDate still matches, since the
                        // comparison is greater-than-or-equal.
                        p = Expression.Parameter(typeof(Piece), "p4");

                        criterias.Add(Expression.Lambda<Func<Piece, bool>>(
                                Expression.GreaterThanOrEqual(
                                    Expression.Property(p, typeof(Piece).GetMethod("get_Date")),
                                    Expression.Property(Expression.Constant(this), typeof(PeriodFilters).GetMethod("get_StartDate")),
                                    false,
                                    typeof(DateTime).GetMethod("op_GreaterThanOrEqual", new[] { typeof(DateTime), typeof(DateTime) })
                                ), p));
                    }
                }
                else
                {
                    if (IsEndDateEnabled)
                    {
                        // End only: a piece dated exactly EndDate still matches, and there is no
                        // lower bound.
                        p = Expression.Parameter(typeof(Piece), "p5");

                        criterias.Add(Expression.Lambda<Func<Piece, bool>>(

                                                    Expression.LessThanOrEqual(
                                                    Expression.Property(p, typeof(Piece).GetMethod("get_Date")),
                                                    Expression.Property(Expression.Constant(this), typeof(PeriodFilters).GetMethod("get_EndDate")),
                                                    false,
                                                    typeof(DateTime).GetMethod("op_LessThanOrEqual", new[] { typeof(DateTime), typeof(DateTime) })
                                                ), p));
                    }
                }
            }

            // Callers get the conditions unjoined and must apply every one of them to reproduce
            // the full filter.
            return criterias;
        }

    }
}
