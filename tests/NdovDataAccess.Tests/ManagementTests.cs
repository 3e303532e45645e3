/*
 * These tests drive the management service against the fixture's database: creating and dropping
 * the ndov schema, truncating it, exporting and re-importing CSV files, and deleting data older
 * than the fixture's six-month limit. All tests share one database, and xUnit does not fix their
 * order. Each test therefore first calls CreateAllStructures, and also RemoveAllData where it
 * needs empty tables, instead of relying on what another test left behind.
 */
namespace NdovDataAccess.Tests;

public class ManagementTests(DatabaseFixture db) : IClassFixture<DatabaseFixture>
{
    /// <summary>
    /// This counts ordinary tables, materialized views and views. Partitioned parents (relkind 'p')
    /// and indexes are not counted.
    /// </summary>
    private const string Objects = "SELECT count(*) FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = 'ndov' AND c.relkind IN ('r', 'm', 'v')";

    [Fact]
    public void CreateAllStructures_CreatesEveryObject()
    {
        // The fixture has already created the structures, so this also checks that a second call
        // succeeds.
        db.Management.CreateAllStructures();

        Assert.Equal(29L, db.Scalar(Objects));
        Assert.Equal(5L, db.Scalar("SELECT count(*) FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = 'ndov'"));
    }

    [Fact]
    public void RemoveAllStructures_DropsTheSchema()
    {
        db.Management.RemoveAllStructures();
        // to_regnamespace gives null for a schema that doesn't exist, so Scalar returns null.
        Assert.Null(db.Scalar("SELECT to_regnamespace('ndov')::text"));

        // This recreates the schema so tests that run later find it.
        db.Management.CreateAllStructures();
        Assert.Equal(29L, db.Scalar(Objects));
    }

    [Fact]
    public void RemoveAllData_EmptiesEveryTable()
    {
        db.Management.CreateAllStructures();
        // The tables are filled by position. unitmessage gets only its received time.
        db.Execute("INSERT INTO ndov.agency VALUES ('ARR', 'Arriva'); INSERT INTO ndov.unitmessage (received) VALUES (now())");

        db.Management.RemoveAllData();

        Assert.Equal(0L, db.Scalar("SELECT (SELECT count(*) FROM ndov.agency) + (SELECT count(*) FROM ndov.unitmessage)"));
    }

    [Fact]
    public void ExportAndImportAllData_BringTheRowsBack()
    {
        db.Management.CreateAllStructures();
        db.Management.RemoveAllData();
        // The two link rows reference unitmessage 7 and elevator_dealstatus 8, so the import has
        // to load those tables before the link table.
        db.Execute("""
            INSERT INTO ndov.agency VALUES ('QBUZZ', 'Qbuzz, Groningen'); INSERT INTO ndov.shape VALUES ('p1', 1, 53.2, 6.5, 0), ('p1', 2, 53.21, 6.51, 1234.5);
            INSERT INTO ndov.unitmessage VALUES (7, now()); INSERT INTO ndov.elevator_dealstatus VALUES (8); INSERT INTO ndov.unitmessage_elevator_dealstatus VALUES (7, 8);
            """);
        // Each run gets a new directory under the temp path.
        var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        db.Management.ExportAllData(directory);
        db.Management.RemoveAllData();
        db.Management.ImportAllData(directory);

        // One CSV file is expected per table, empty tables included. The count is cast to long
        // because count(*) arrives as a boxed Int64, and Equal on objects also compares types.
        Assert.Equal(db.Scalar("SELECT count(*) FROM pg_tables WHERE schemaname = 'ndov'"), (long)Directory.GetFiles(directory).Length);
        Assert.Equal("Qbuzz, Groningen", db.Scalar("SELECT name FROM ndov.agency WHERE id = 'QBUZZ'"));
        Assert.Equal(1234.5, db.Scalar("SELECT distance_traveled FROM ndov.shape WHERE sequence = 2"));
        Assert.Equal(7L, db.Scalar("SELECT unitmessage_id FROM ndov.unitmessage_elevator_dealstatus WHERE elevator_dealstatus_id = 8"));
    }

    [Fact]
    public async Task CleanupOldData_DeletesOldRowsAndOldPartitions()
    {
        db.Management.CreateAllStructures();
        db.Management.RemoveAllData();
        // The fixture keeps data for 6 months. The older log row and message 1 are 7 months old,
        // while message 2 and the newer log row are younger. Partition passes_old ends 7 months
        // ago, and passes_new starts there and runs one month ahead.
        db.Execute("""
            INSERT INTO ndov.elevator_deal_status_logs (log_date_time) VALUES (now() - interval '7 months'), (now() - interval '1 month');
            INSERT INTO ndov.unitmessage VALUES (1, now() - interval '7 months'), (2, now() - interval '5 months');
            INSERT INTO ndov.elevator_dealstatus VALUES (1), (2);
            INSERT INTO ndov.elevator_extended_dealstatus VALUES (1), (2);
            INSERT INTO ndov.unitmessage_elevator_dealstatus VALUES (1, 1), (2, 2);
            INSERT INTO ndov.unitmessage_elevator_extended_dealstatus VALUES (1, 1), (2, 2);
            CREATE TABLE ndov.passes (day date) PARTITION BY RANGE (day);
            CREATE TABLE ndov.passes_old PARTITION OF ndov.passes FOR VALUES FROM ((current_date - interval '9 months')::date) TO ((current_date - interval '7 months')::date);
            CREATE TABLE ndov.passes_new PARTITION OF ndov.passes FOR VALUES FROM ((current_date - interval '7 months')::date) TO ((current_date + interval '1 month')::date);
            """);

        var response = await db.Management.CleanupOldDataAsync();

        Assert.True(response.Success);
        // What stays is the newer log entry, message 2 and what it links to.
        Assert.Equal("1 2 2 2 2 2", db.Scalar("""
            SELECT concat_ws(' ', (SELECT count(*) FROM ndov.elevator_deal_status_logs), (SELECT string_agg(id::text, ',') FROM ndov.unitmessage),
                (SELECT string_agg(id::text, ',') FROM ndov.elevator_dealstatus), (SELECT string_agg(id::text, ',') FROM ndov.elevator_extended_dealstatus),
                (SELECT string_agg(unitmessage_id::text, ',') FROM ndov.unitmessage_elevator_dealstatus),
                (SELECT string_agg(unitmessage_id::text, ',') FROM ndov.unitmessage_elevator_extended_dealstatus))
            """));
        // The partitions are read before the drop because dropping the parent drops them too. Only
        // passes_new should remain: it is kept even though its range starts 7 months back, while
        // passes_old lies wholly before the limit and is dropped.
        var partitions = db.Scalar("SELECT string_agg(inhrelid::regclass::text, ',') FROM pg_inherits WHERE inhparent = 'ndov.passes'::regclass");
        // The drop keeps this extra table from changing the object and file counts that the other
        // tests check.
        db.Execute("DROP TABLE ndov.passes");
        Assert.Equal("ndov.passes_new", partitions);
    }
}
