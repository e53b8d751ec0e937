// Stand-in for the FlexLabs.EntityFrameworkCore.Upsert package, which is not served by the NuGet mirror here.
// Implements only what the app uses: set.Upsert(entity).On(x => x.Key).WhenMatched(x => new T { ... }).Run(),
// as a query-then-insert-or-update followed by SaveChanges.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore;

public static class UpsertExtensions
{
    public static UpsertCommandBuilder<T> Upsert<T>(this DbSet<T> set, T entity) where T : class
        => new(set, entity);
}

public sealed class UpsertCommandBuilder<T> where T : class
{
    private readonly DbSet<T> _set;
    private readonly T _entity;
    private Expression<Func<T, object>>? _match;
    private Expression<Func<T, T>>? _update;

    internal UpsertCommandBuilder(DbSet<T> set, T entity)
    {
        _set = set;
        _entity = entity;
    }

    public UpsertCommandBuilder<T> On(Expression<Func<T, object>> match) { _match = match; return this; }

    public UpsertCommandBuilder<T> WhenMatched(Expression<Func<T, T>> update) { _update = update; return this; }

    public int Run()
    {
        if (_match is null) throw new InvalidOperationException("Call On(...) before Run().");

        // Strip the boxing conversion of "x => (object)x.Prop" to get at the member access.
        var body = _match.Body is UnaryExpression { NodeType: ExpressionType.Convert } u ? u.Operand : _match.Body;
        if (body is not MemberExpression { Member: PropertyInfo prop })
            throw new ArgumentException("On(...) must select a single property, e.g. x => x.Key.");

        // Build e => e.Prop == <incoming value>.
        var value = prop.GetValue(_entity);
        var e = Expression.Parameter(typeof(T), "e");
        var predicate = Expression.Lambda<Func<T, bool>>(
            Expression.Equal(Expression.Property(e, prop), Expression.Constant(value, prop.PropertyType)), e);

        var existing = _set.SingleOrDefault(predicate);
        if (existing is null)
        {
            _set.Add(_entity);
        }
        else if (_update is not null)
        {
            if (_update.Body is not MemberInitExpression init)
                throw new ArgumentException("WhenMatched(...) must be an object initializer, e.g. x => new T { A = x.A }.");
            foreach (var binding in init.Bindings.OfType<MemberAssignment>())
            {
                // Evaluate the assigned expression with the lambda parameter bound to the incoming entity.
                var getter = Expression.Lambda(binding.Expression, _update.Parameters).Compile();
                var newValue = getter.DynamicInvoke(_entity);
                switch (binding.Member)
                {
                    case PropertyInfo p: p.SetValue(existing, newValue); break;
                    case FieldInfo f: f.SetValue(existing, newValue); break;
                }
            }
        }

        var context = _set.GetService<ICurrentDbContext>().Context;
        return context.SaveChanges();
    }
}
