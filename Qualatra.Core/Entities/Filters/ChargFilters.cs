/*
 * Holds the chosen loading type and the inherited period settings, and turns them into a display
 * summary and into LINQ expression predicates over Piece. Every predicate starts from the piece's
 * IsChrgDechrg flag. A type condition is added only for the BonEntree and BonSortie ids, and date
 * bounds are added only when IsPeriodEnabled and the matching start or end flag are set.
 * GetWhereFilters merges the conditions into one expression through the And helper from
 * Qualatra.Core.Helpers, while GetWhereFiltersArray returns them as separate lambdas.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities.Filters
{
    public class ChargFilters: PeriodFilters
    {
        /// <summary>
        /// Backing field for TypeChargement. When it is null, both the summary and the predicates
        /// skip the type part.
        /// </summary>
        private TypeChargement _typeChargement;
        public TypeChargement TypeChargement { get => _typeChargement; set => _typeChargement = value; }

        /// <summary>
        /// Rebuilds Summary from the current filter values. Call it after changing them, because
        /// nothing in this class refreshes Summary on its own.
        /// </summary>
        public override void SetSummary()
        {
            if (IsFiltersApplied)
            {
                var sb = new StringBuilder();

                // The label is shown only when Id is above zero, so a placeholder type with Id 0
                // or less adds no text.
                if (TypeChargement != null && TypeChargement.Id > 0)
                {
                    sb.AppendFormat("Type: {0} - ", TypeChargement.Label);
                }

                // The four flag combinations give "Du: … Au: …", "à partir du: …", "avant du: …"
                // or nothing. AppendFormat is given no format provider, so dates are formatted
                // with the current culture.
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

                // Trim removes the separator's trailing space. A type labelled X with no dates
                // yields "Type: X -", and with both dates it yields "Type: X - Du: … Au: …".
                Summary = sb.ToString().Trim();
            }
            else
            {
                // When no filters are applied, the summary is emptied rather than left at its
                // previous text.
                Summary = string.Empty;
            }
        }

        /// <summary>
        /// Returns a single predicate. With no matching type and no period enabled, it is just p
        /// =&gt; p.IsChrgDechrg.
        /// </summary>
        public Expression<Func<Piece, bool>> GetWhereFilters()
        {
            var p = Expression.Parameter(typeof(Piece), "p");
            // Getters are looked up by name through reflection. If a property is renamed,
            // GetMethod returns null and Expression.Property throws when the predicate is built,
            // not when the code is compiled.
            var predicate = Expression.Lambda<Func<Piece, bool>>(Expression.Property(p, typeof(Piece).GetMethod("get_IsChrgDechrg")), p);

            if (TypeChargement != null)
            {
                // Only these two ids add a condition. Any other id, like a null type, leaves the
                // predicate unchanged.
                switch (TypeChargement.Id)
                {
                    case (int)Constants.EnumPieceType.BonEntree:
                        // A fresh parameter is made for each lambda so that each body uses the
                        // parameter object its own lambda declares. How those separate lambdas are
                        // joined is up to And.
                        p = Expression.Parameter(typeof(Piece), "p");
                        predicate = predicate.And(Expression.Lambda<Func<Piece, bool>>(Expression.Property(Expression.Property(p, typeof(Piece).GetMethod("get_Type")), typeof(PieceType).GetMethod("get_IsEntree")), p));
                        break;
                    case (int)Constants.EnumPieceType.BonSortie:
                        p = Expression.Parameter(typeof(Piece), "p");
                        predicate = predicate.And(Expression.Lambda<Func<Piece, bool>>(Expression.Property(Expression.Property(p, typeof(Piece).GetMethod("get_Type")), typeof(PieceType).GetMethod("get_IsSortie")), p));
                        break;
                }
            }

            // Date bounds need IsPeriodEnabled in addition to the start or end flag, whereas
            // SetSummary checks only the start and end flags.
            if (IsPeriodEnabled)
            {
                if (IsStartDateEnabled)
                {
                    if (IsEndDateEnabled)
                    {
                        p = Expression.Parameter(typeof(Piece), "p");

                        // Both bounds are inclusive and compare full DateTime values, so an
                        // EndDate at midnight keeps pieces dated exactly at that midnight but
                        // drops later ones on the same day. Expression.Constant(this) makes the
                        // getters run against this filter whenever the expression is evaluated, so
                        // later edits to StartDate or EndDate change the result.
                        predicate = predicate.And(Expression.Lambda<Func<Piece, bool>>(
                            Expression.AndAlso(
                                Expression.GreaterThanOrEqual(
                                    Expression.Property(p, typeof(Piece).GetMethod("get_Date")),
                                    Expression.Property(Expression.Constant(this),typeof(PeriodFilters).GetMethod("get_StartDate")),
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
                        // Open-ended range: only pieces dated on or after StartDate pass.
                        p = Expression.Parameter(typeof(Piece), "p");
                        predicate = predicate.And(Expression.Lambda<Func<Piece, bool>>(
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
                        p = Expression.Parameter(typeof(Piece), "p");

                        // Only pieces dated on or before EndDate pass.
                        predicate = predicate.And(Expression.Lambda<Func<Piece, bool>>(

                                    Expression.LessThanOrEqual(
                                    Expression.Property(p, typeof(Piece).GetMethod("get_Date")),
                                    Expression.Property(Expression.Constant(this), typeof(PeriodFilters).GetMethod("get_EndDate")),
                                    false,
                                    typeof(DateTime).GetMethod("op_LessThanOrEqual", new[] { typeof(DateTime), typeof(DateTime) })
                                ), p));
                    }
                }
            }

            return predicate;
        }

        /// <summary>
        /// Builds the same conditions as GetWhereFilters but keeps each one as its own list entry
        /// instead of merging them. The first entry is always the IsChrgDechrg check, so the list
        /// is never empty.
        /// </summary>
        public IList<Expression<Func<Piece, bool>>> GetWhereFiltersArray()
        {
            var criterias = new List<Expression<Func<Piece, bool>>>();
            // The names p1 to p5 only label the parameters. Each entry gets its own parameter
            // object.
            var p = Expression.Parameter(typeof(Piece), "p1");
            criterias.Add(Expression.Lambda<Func<Piece, bool>>(Expression.Property(p, typeof(Piece).GetMethod("get_IsChrgDechrg")), p));

            if (TypeChargement != null)
            {
                switch (TypeChargement.Id)
                {
                    case (int)Constants.EnumPieceType.BonEntree:
                        p = Expression.Parameter(typeof(Piece), "p2");
                        criterias.Add(Expression.Lambda<Func<Piece, bool>>(Expression.Property(Expression.Property(p, typeof(Piece).GetMethod("get_Type")), typeof(PieceType).GetMethod("get_IsEntree")), p));
                        break;
                    case (int)Constants.EnumPieceType.BonSortie:
                        p = Expression.Parameter(typeof(Piece), "p2");
                        criterias.Add(Expression.Lambda<Func<Piece, bool>>(Expression.Property(Expression.Property(p, typeof(Piece).GetMethod("get_Type")), typeof(PieceType).GetMethod("get_IsSortie")), p));
                        break;
                }
            }

            // Entries follow the order of the checks: the flag, then the type, then a single date
            // entry, giving at most three lambdas.
            if (IsPeriodEnabled)
            {
                if (IsStartDateEnabled)
                {
                    if (IsEndDateEnabled)
                    {
                        p = Expression.Parameter(typeof(Piece), "p3");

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

            // A new list is built on each call, so changing the returned list does not affect this
            // filter or later calls.
            return criterias;
        }
    }
}
