/*
 * Manages the "ndov" schema's lifecycle and data retention. Each schema-wide operation (wipe data,
 * drop structures, create structures from scripts in this assembly, export and import) opens its
 * own short-lived system context and passes it the schema name. CleanupOldDataAsync derives a
 * cutoff from the configured retention months and deletes older rows in a fixed order. It then
 * calls a procedure that drops old partitions and runs VACUUM (ANALYZE) on five tables. The
 * outcome is reported through a Response<bool> rather than by throwing.
 */
using System.Data;
using System.Reflection;
using Prireto.Common.Core;
using Prireto.Common.DataAccess.Interfaces;
using Prireto.Common.DataAccess.Utils;
using Prireto.Integration.NDOV.DataAccess.Interfaces;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;
using Prireto.Integration.NDOV.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;

public class NdovDataManagementServices(INdovDataContextFactory dataContextFactory, INdovServicesSettingsProvider ndovServicesSettingsProvider, ILoggerFactory loggerFactory) : NdovDataServiceBase(dataContextFactory, loggerFactory), INdovDataManagementServices
{
    private readonly ILogger<NdovDataManagementServices> _logger = loggerFactory.CreateLogger<NdovDataManagementServices>();
    /// <summary>
    /// The settings are read once, when the service is constructed, so a changed retention period
    /// only takes effect in a new instance.
    /// </summary>
    private readonly Domain.NdovServicesSettings _servicesSettings = ndovServicesSettingsProvider.Get();

    public string SchemaName => "ndov";

    public void RemoveAllData()
    {
        using var sysCtx = DataContextFactory.CreateSystemDataContext();
        sysCtx.RemoveAllData(SchemaName, true);
    }

    public void RemoveAllStructures()
    {
        using var sysCtx = DataContextFactory.CreateSystemDataContext();
        sysCtx.RemoveAllStructures(SchemaName);
    }

    public void CreateAllStructures()
    {
        _logger.LogInformation("NdovDataManagementServices.CreateAllStructures - Schema = [{schemaName}] - Begin ", SchemaName);

        // GetType() returns the runtime type, so a subclass declared in another assembly would
        // supply that assembly's scripts instead.
        var databaseAssembly = GetType().Assembly;

        var databaseScriptBuilder = new DatabaseScriptBuilder(databaseAssembly);
        var databaseScriptFiles = databaseScriptBuilder.Build();

        using var sysCtx = DataContextFactory.CreateSystemDataContext();
        // The schema is ensured before the scripts run, so they are applied to a schema that
        // already exists.
        sysCtx.EnsureSchemaExists(SchemaName);
        sysCtx.RunDatabaseScripts(databaseScriptFiles, false);

        _logger.LogInformation("NdovDataManagementServices.CreateAllStructures - Schema = [{schemaName}] - Finished ", SchemaName);
    }

    public void ExportAllData(string outputDir)
    {
        using var sysCtx = DataContextFactory.CreateSystemDataContext();
        sysCtx.ExportAllData(SchemaName, outputDir);
    }

    public void ImportAllData(string outputDir)
    {
        using var sysCtx = DataContextFactory.CreateSystemDataContext();
        sysCtx.ImportAllData(SchemaName, outputDir);
    }

    public async Task<Response<bool>> CleanupOldDataAsync()
    {
        var response = new Response<bool>();

        try
        {
            Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - Begin");

            // With MaxDataAgeMonths 6, the cutoff is six months before the current UTC time.
            // AddMonths clamps the day, so a run on the 31st lands on the last day of a shorter
            // month. A value of 0 makes every row received before now eligible.
            var cutoff = DateTime.UtcNow.AddMonths(-_servicesSettings.Database.DataRetention.MaxDataAgeMonths);
            using var ctx = DataContextFactory.Create();
            var totalDeleted = 0;

            // Delete elevator dealstatus log entries older than the cutoff date
            var deletedLogCount = await ctx.ElevatorDealStatusLogs
                .Where(d => d.LogDateTime < cutoff)
                .ExecuteDeleteAsync();

            Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - Deleted [{logCount}] elevator dealstatus log entries older than [{cutoff}]", deletedLogCount, cutoff);

            // The next two deletes find dealstatus rows by joining the link tables to unitmessage
            // on its received time. They must therefore run before unitmessages are deleted,
            // because afterwards the join could no longer reach those rows. The cutoff is bound to
            // @p0 as a parameter, not written into the SQL text.
            totalDeleted += deletedLogCount;

            // Delete elevator dealstatus records
            var deletedDealCount = await ctx.Database.ExecuteSqlRawAsync("""
                                                                         DELETE FROM ndov.elevator_dealstatus d
                                                                         WHERE d.id = ANY(
                                                                             SELECT ed.id FROM ndov.unitmessage_elevator_dealstatus ue
                                                                             INNER JOIN ndov.unitmessage um ON um.id = ue.unitmessage_id
                                                                             INNER JOIN ndov.elevator_dealstatus ed ON ue.elevator_dealstatus_id = ed.id
                                                                             WHERE um.received < @p0
                                                                         )
                                                                         """, cutoff);

            Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - Deleted [{dealCount}] elevator dealstatus entries older than [{cutoff}]", deletedDealCount, cutoff);

            totalDeleted += deletedDealCount;

            // Delete elevator extended dealstatus records
            var deletedExtendedDealCount = await ctx.Database.ExecuteSqlRawAsync("""
                                                                             DELETE FROM ndov.elevator_extended_dealstatus d
                                                                             WHERE d.id = ANY(
                                                                                 SELECT ede.id FROM ndov.unitmessage_elevator_extended_dealstatus ue
                                                                                  INNER JOIN ndov.unitmessage um ON um.id = ue.unitmessage_id
                                                                                  INNER JOIN ndov.elevator_extended_dealstatus ede ON ede.id = ue.elevator_extended_dealstatus_id
                                                                                  WHERE um.received < @p0
                                                                             )
                                                                             """, cutoff);

            Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - Deleted [{dealCount}] elevator extended dealstatus entries older than [{cutoff}]", deletedExtendedDealCount, cutoff);

            // Unitmessages are removed last, using the same cutoff the joins above used.
            totalDeleted += deletedExtendedDealCount;


            // Delete unitmessage records
            var deletedUnitmessageCount = await ctx.Database.ExecuteSqlRawAsync("""
                                                                                DELETE FROM ndov.unitmessage um
                                                                                WHERE um.received < @p0
                                                                                """, cutoff);

            Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - Deleted [{messageCount}] unitmessages older than [{cutoff}]", deletedUnitmessageCount, cutoff);

            totalDeleted += deletedUnitmessageCount;

            var connection = ctx.Database.GetDbConnection();
            // EF Core otherwise opens and closes the connection around each command. Opening it
            // here keeps one connection for the CALL and the VACUUM commands until the context is
            // disposed.
            if (connection.State != ConnectionState.Open) await ctx.Database.OpenConnectionAsync();

            // The interpolated value is sent as a database parameter. Only the date part of the
            // cutoff is passed, so its time of day is dropped.
            await ctx.Database.ExecuteSqlAsync($"CALL drop_partitions_older_than({DateOnly.FromDateTime(cutoff)});");

            // After deletion, run VACUUM to reclaim space and update stats
            var tablesToMaintain = new[]
            {
                "elevator_dealstatus",
                "elevator_extended_dealstatus",
                "unitmessage",
                "unitmessage_elevator_dealstatus",
                "unitmessage_elevator_extended_dealstatus"
            };

            Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - Maintaining [ {tableCount} ] tables", tablesToMaintain.Length);
            foreach (var tableName in tablesToMaintain)
            {
                // Table names come from the fixed array above and are written into the text
                // because identifiers cannot be bound as parameters. PostgreSQL refuses VACUUM
                // inside a transaction block, so this loop must not be wrapped in one.
                await ctx.Database.ExecuteSqlRawAsync($"VACUUM (ANALYZE) ndov.{tableName}");
                Logger.LogDebug("NdovDataManagementServices.CleanupOldDataAsync - Executed VACUUM (ANALYZE) for table [{tableName}]", tableName);
            }

            Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - Finished, total deleted records: [{totalDeleted}]", totalDeleted);

            // Success is set only when every delete, the CALL and every VACUUM finished without
            // throwing.
            response.Success = true;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "An unexpected error occurred when executing CleanupOldDataAsync");

            // An exception at any step lands here. Steps that already ran stay in effect, since no
            // transaction wraps them, and the exception is logged but not rethrown.
            response.Success = false;
        }

        // This runs on both the success and the failure path, so every Begin entry is paired with
        // an End entry.
        Logger.LogInformation("NdovDataManagementServices.CleanupOldDataAsync - End");

        // Callers must inspect Success, because failures are not surfaced as exceptions.
        return response;
    }
}
