// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Common.DataAccess;

/// <summary>
/// An EF mapping of one entity, written in BaseConfigure.
/// </summary>
public abstract class EntityTypeConfiguration<T> : IEntityTypeConfiguration<T> where T : class
{
    public void Configure(EntityTypeBuilder<T> builder) => BaseConfigure(builder);

    protected abstract void BaseConfigure(EntityTypeBuilder<T> builder);
}
