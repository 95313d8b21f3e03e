using System;
using Attributes;
using CodeGen.Support;
using Contracts;
using Implementations;

namespace CodeGen.Python;

/// <summary>
/// Handle of a class whose header the host writes: the header is the file's first entry, and
/// Inherits gives it a base class.
/// </summary>
internal class ClassConfigurator : ISyncServiceHandle
{
    private readonly ServiceReference reference;
    private readonly SummaryVersion header;

    public ClassConfigurator(ServiceReference reference)
    {
        this.reference = reference;
        header = reference.Document.AddEntry(new SummaryVersion
        {
            Class = new ClassInfo { Name = reference.Name, DeclaredName = reference.Name, IsConcreteClass = true },
            Descriptor = new TypeDescriptor { IsClass = true },
            HeaderOnly = true
        });
    }

    public ISyncServiceHandle WithBody(Action<ISyncWriter> configure)
    {
        configure(new SyncWriter(reference.Document));
        return this;
    }

    public ISyncServiceHandle Inherits(BaseServiceDeclaration baseType)
    {
        header.Descriptor!.BaseTypeName = "$base";
        header.Requirements.Add(new TypeRequirement("$base", baseType));
        return this;
    }
}
