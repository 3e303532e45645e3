/*
 * Reads and writes NDOV data kept in the PostgreSQL ndov schema. An Entity Framework model maps
 * the KV6, KV8 and KV15 message tables and the timetable tables, but most reads bypass EF: they
 * run raw SQL over views and set-returning functions and turn each row into a domain object
 * through reader extensions or mapper classes, many of which take a rules dictionary. Writes
 * stream through bulk builders. KV6 and KV8 batches are each upserted inside one transaction, and
 * the KV6 upsert then refreshes vehicle_status in that same transaction, while timetable loads
 * replace whole tables. Each public method opens and disposes its own connection, so calls share
 * only the schema name set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prireto.Common.DataAccess.Interfaces;
using Prireto.Common.DataAccess.PostgreSQL;
using Prireto.Common.DataAccess.PostgreSQL.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.DataAccess.Extensions;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappers;
using Prireto.Integration.NDOV.Domain.API;
using Prireto.Integration.NDOV.Domain.TimeTable;
using Prireto.Integration.NDOV.Model.Csv;
using Prireto.Integration.NDOV.Model.Xml;
using Npgsql;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode
{
    /// <summary>
    /// Entity Framework context over the ndov schema. Besides the DbSets, it exposes raw-SQL
    /// loaders and bulk writers that each get a connection through
    /// GetOpenNpgsqlDataSourceConnectionAsync (or GetOpenDbConnectionAsync) and dispose it before
    /// returning.
    /// </summary>
    public class NdovDataContext : PostgreSQLDbContext
    {
        private readonly ILogger<NdovDataContext> _logger;

        /// <summary>
        /// Sets for the message tables. Kv6PosInfoDtoMap configures the Kv6 set, and
        /// OnModelCreating gives the Kv15 and Kv8 sets composite keys.
        /// </summary>
        public DbSet<Kv6PosInfoDto> PosInfoList { get; set; }
        public DbSet<Kv15StopMessageDto> StopMessages { get; set; }
        public DbSet<Kv8DatedPassTimeDto> DatedPassTimes { get; set; }
        /// <summary>
        /// Timetable sets. The AddOrUpdate bulk loaders below refill their tables through
        /// BulkInsertBuilder, not through EF change tracking.
        /// </summary>
        public DbSet<Agency> Agencies { get; set; }
        public DbSet<Block> Block { get; set; }
        public DbSet<Journey> Journeys { get; set; }
        public DbSet<Line> Lines { get; set; }
        public DbSet<Route> Routes { get; set; }
        public DbSet<Shape> Shapes { get; set; }
        public DbSet<Stop> Stops { get; set; }
        public DbSet<StopTime> StopTimes { get; set; }
        /// <summary>
        /// Keyed by VehicleNumber, so the model holds one status row per vehicle number; the KV6
        /// upsert writes it with vehicle_number as its conflict column.
        /// </summary>
        public DbSet<VehicleStatus> VehicleStatusList { get; set; }
        public DbSet<ElevatorDealStatusLog> ElevatorDealStatusLogs { get; set; }

        public NdovDataContext(IDataContextRegistry dataContextRegistry
            , string connectionString
            , NpgsqlDataSource dataSource
            , ILoggerFactory loggerFactory
            , string context = "")
            : base(dataContextRegistry, connectionString, dataSource, loggerFactory, context)
        {
            // Must run in the constructor because OnModelCreating and every bulk writer read
            // SchemaName. The raw SQL loaders name ndov directly, so both agree only while this
            // stays "ndov".
            SetSchemaName("ndov");
            _logger = loggerFactory.CreateLogger<NdovDataContext>();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Base mappings are applied first; for any entity configured both there and here, the
            // later calls in this method take precedence.
            base.OnModelCreating(modelBuilder);

            // The default schema covers entities mapped with ToTable(name) alone, such as the Kv15
            // and Kv8 tables. The timetable tables pass SchemaName explicitly to the same effect.
            modelBuilder.HasDefaultSchema(SchemaName);

            new Kv6PosInfoDtoMap().Configure(modelBuilder.Entity<Kv6PosInfoDto>());

            // Composite key: one stop message per data owner, message date and message number.
            // Tracking a second entity with the same triple makes EF raise a key conflict.
            modelBuilder.Entity<Kv15StopMessageDto>().ToTable("kv15_stop_message")
                .HasKey(b => new
                {
                    b.DataOwnerCode,
                    b.MessageCodeDate,
                    b.MessageCodeNumber
                });

            // Eight-part key for a pass time. The bulk upsert uses Kv8DatedPassTimeDto.PrimaryKeys
            // as its conflict target, so that list has to name the same columns for updates to
            // land on the same rows.
            modelBuilder.Entity<Kv8DatedPassTimeDto>().ToTable("kv8_dated_pass_time")
                .HasKey(b => new
                {
                    b.DataOwnerCode,
                    b.OperationDate,
                    b.LinePlanningNumber,
                    b.JourneyNumber,
                    b.FortifyOrderNumber,
                    b.UserStopOrderNumber,
                    b.UserStopCode,
                    b.LocalServiceLevelCode
                });
            
            modelBuilder.Entity<Agency>().ToTable("agency", SchemaName);
            modelBuilder.Entity<Block>().ToTable("block", SchemaName);
            modelBuilder.Entity<Journey>().ToTable("journey", SchemaName);
            // JourneyPattern and DestinationDisplay are mapped although no DbSet exposes them; in
            // this context their tables are written by the bulk loaders.
            modelBuilder.Entity<JourneyPattern>().ToTable("journey_pattern", SchemaName);
            modelBuilder.Entity<Line>().ToTable("line", SchemaName);
            modelBuilder.Entity<Route>().ToTable("route", SchemaName);
            modelBuilder.Entity<DestinationDisplay>().ToTable("destination_display", SchemaName);
            modelBuilder.Entity<Shape>().ToTable("shape", SchemaName);
            // Stop is keyed by Id, and StopTime by (TripId, StopSequence), so a trip cannot list
            // the same sequence number twice.
            modelBuilder.Entity<Stop>().ToTable("stop", SchemaName).HasKey(x => x.Id);
            modelBuilder.Entity<StopTime>().ToTable("stop_time", SchemaName).HasKey(x => new { x.TripId, x.StopSequence });
            modelBuilder.Entity<VehicleStatus>().ToTable("vehicle_status", SchemaName).HasKey(x => x.VehicleNumber);
        }

        /// <summary>
        /// Loads the ordered stop list of one journey, narrowed to one line planning number when
        /// that argument is not blank, and converts each row with the rules. DISTINCT ON keeps the
        /// first row per (journey, line, sequence) in ORDER BY order, which ends on stop_id. For
        /// example, when sequence 3 appears with stop_id "B" and "A", only the "A" row is returned.
        /// </summary>
        public async Task<List<TripStopInfo>> LoadTripStopInfosAsync(string journeyNumber, IDictionary<string, string> rules, string linePlanningNumber = "")
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<TripStopInfo>();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("select distinct on (journey_number, line_planning_number, stop_sequence) * from ndov.trip_stop_info where journey_number = @journey_number");
                // The filter clause and its parameter are added under the same blank test, so the
                // SQL never references an unbound @line_planning_number.
                if (!string.IsNullOrWhiteSpace(linePlanningNumber))
                {
                    sb.AppendLine(" and line_planning_number = @line_planning_number");
                }
                sb.AppendLine(" order by journey_number, line_planning_number, stop_sequence, stop_id");
                
                await using (var command = dbConnection.CreateCommand())
                {
                    command.CommandText = sb.ToString();
                    command.Parameters.Add(new NpgsqlParameter("journey_number", journeyNumber.ToDbValue()));
                    if (!string.IsNullOrWhiteSpace(linePlanningNumber))
                    {
                        command.Parameters.Add(new NpgsqlParameter("line_planning_number", linePlanningNumber));
                    }
                    await using (var reader = await command.ExecuteReaderAsync())
                    { 
                        // An empty result gives an empty list, never null; the other loaders
                        // follow the same rule.
                        if (!reader.HasRows) return result;

                        while (await reader.ReadAsync())
                        {
                            result.Add(reader.ToTripStopInfo(rules));
                        } 
                        return result;
                    }
                }
            }
        }
        
        /// <summary>
        /// Loads stop rows for several journeys in one query. Rows are not deduplicated and come
        /// back ordered by stop_id, then stop_sequence, so all visits to one stop are adjacent. An
        /// empty array matches nothing and returns an empty list.
        /// </summary>
        public async Task<IList<StopByRoute>> LoadTripStopInfosByTripsAsync(string[] journeyNumbers, IDictionary<string, string> rules)
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<StopByRoute>();

                await using (var command = dbConnection.CreateCommand())
                {
                    
                    command.CommandText = $"select * from ndov.trip_stop_info where journey_number = ANY(@journeyNumbers) ORDER BY stop_id, stop_sequence";

                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "journeyNumbers";
                    // The whole string array is bound as one parameter, and DbType.Object leaves
                    // its type to be taken from the value. ANY(@journeyNumbers) then tests
                    // membership, so no SQL text is built from the journey numbers.
                    parameter.Value = journeyNumbers;
                    parameter.DbType = DbType.Object;
                    command.Parameters.Add(parameter);

                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (!reader.HasRows) return result;

                        while (await reader.ReadAsync())
                        {
                            result.Add(reader.ToStopByRoute(rules));
                        } 
                        return result;
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads every row of trip_stops_with_destinations with no filter, so the result grows with
        /// the whole timetable. Rows come in the same stop_id, stop_sequence order as
        /// LoadTripStopInfosByTripsAsync.
        /// </summary>
        public async Task<IList<StopByRoute>> LoadTripStopInfosAllLinesAsync(IDictionary<string, string> rules)
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<StopByRoute>();

                await using (var command = dbConnection.CreateCommand())
                {
                    
                    command.CommandText = $"SELECT * FROM ndov.trip_stops_with_destinations ORDER BY stop_id, stop_sequence";

                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (!reader.HasRows) return result;

                        while (await reader.ReadAsync())
                        {
                            result.Add(reader.ToStopByRoute(rules));
                        } 
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the destinations for one line planning number, matched against the view's
        /// planning_number column, and converts each row with the rules.
        /// </summary>
        public async Task<IList<RouteDestination>> LoadRouteDestinationsAsync(string linePlanningNumber, IDictionary<string, string> rules)
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<RouteDestination>();
                
                await using (var command = dbConnection.CreateCommand())
                {
                    command.CommandText = "select * from ndov.route_destinations where planning_number = @planning_number";
                    command.Parameters.Add(new NpgsqlParameter("planning_number", linePlanningNumber.ToDbValue()));
                    await using (var reader = await command.ExecuteReaderAsync())
                    { 
                        if (!reader.HasRows) return result;

                        while (await reader.ReadAsync())
                        {
                            result.Add(reader.ToRouteDestination(rules));
                        } 
                        return result;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns active vehicle positions that have both coordinates. A blank vehicleNumber drops
        /// the vehicle filter and returns every such vehicle, and DISTINCT removes rows that are
        /// identical in every column.
        /// </summary>
        public async Task<IList<VehiclePosition>> LoadVehiclePositionsAsync(string vehicleNumber)
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<VehiclePosition>();

                StringBuilder sb = new StringBuilder();
                sb.Append("select distinct * from ndov.vehicle_position_active where latitude is not null and longitude is not null");
                // As in LoadTripStopInfosAsync, the clause and its parameter share one blank test
                // so the placeholder is bound whenever it appears.
                if (!string.IsNullOrWhiteSpace(vehicleNumber))
                {
                    sb.Append(" and vehicle_number = @vehicle_number");
                }
                
                await using (var command = dbConnection.CreateCommand())
                {
                    command.CommandText = sb.ToString();
                    if (!string.IsNullOrWhiteSpace(vehicleNumber))
                    {
                        command.Parameters.Add(new NpgsqlParameter("vehicle_number", vehicleNumber));
                    }
                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (!reader.HasRows) return result;

                        // The mapper is built once per result set, after the empty check and
                        // before the first row, and then reused for every row.
                        var mapper = new VehiclePositionMapper(reader);
                        while (await reader.ReadAsync())
                        {
                            result.Add(mapper.Map(reader));
                        }
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Calls load_stop_monitoring for one agency, vehicle, trip and optional stop, then keeps
        /// only rows where recorded_departure_date is null and current_status differs from "END".
        /// Under SQL comparison rules, a row whose current_status is null also fails &lt;&gt; 'END'
        /// and is dropped.
        /// </summary>
        public async Task<List<RawStopMonitoring>> LoadRawStopMonitoringListAsync(IDictionary<string, string> rules, string timezoneKey, string agencyId, string tripId, string vehicleNumber, string? stopId = null)
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<RawStopMonitoring>();

                await using (var command = dbConnection.CreateCommand())
                {
                    command.CommandText = "  select * from ndov.load_stop_monitoring(@agency_id, @vehicle_label, @trip_id, @stop_id) \r\n  where recorded_departure_date is null and current_status <> 'END'";
                    command.Parameters.Add(new NpgsqlParameter("agency_id", agencyId));
                    command.Parameters.Add(new NpgsqlParameter("vehicle_label", vehicleNumber));
                    command.Parameters.Add(new NpgsqlParameter("trip_id", tripId));
                    // stopId defaults to null and goes through ToDbValue, while the other three
                    // arguments are bound as given.
                    command.Parameters.Add(new NpgsqlParameter("stop_id", stopId.ToDbValue()));
                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (!reader.HasRows) { return result; }

                        // timezoneKey is handed to the mapper once, while the rules are passed
                        // again for each row.
                        var mapper = new RawStopMonitoringMapper(reader, timezoneKey);
                        while (await reader.ReadAsync())
                        {
                            result.Add(mapper.Map(reader, rules));
                        }
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Combines two reads, each on its own connection: the shape points for the vehicle on the
        /// route, then the stop list for the vehicle. Returns null rather than an empty object when
        /// no shape row matches, and in that case the stop query never runs.
        /// </summary>
        public async Task<ShapeJourneyStop> LoadShapeJourneyStopAsync(string routeId, string vehicleNumber, IDictionary<string, string> rules)
        {
            IList<ShapeInfo> shapes = await LoadShapeInfoAsync(vehicleNumber, routeId);

            if(!shapes.Any())
                return null;
            
            // Trip and agency come from the first shape row; the other rows are not checked for
            // differing values.
            string tripId = shapes.First().TripId;
            string agencyId = shapes.First().AgencyId;

            // The stop query filters by vehicle only, so routeId does not narrow the stops.
            var stops = await DoLoadShapeStopInfoAsync(vehicleNumber, rules);

            return new ShapeJourneyStop()
            {
                AgencyId = agencyId,
                TripId = tripId,
                VehicleLabel = vehicleNumber,
                Shapes = shapes,
                Stops = stops,
            };
        }
        
        /// <summary>
        /// Finds connecting routes at a stop for an arrival time. Results are ordered by expected
        /// departure time, falling back to the aimed time when the expected one is null. This
        /// method opens its connection with GetOpenDbConnectionAsync, unlike the other loaders.
        /// </summary>
        public async Task<IList<ConnectionRoute>> LoadConnectionRoutesAsync(string stopId, string routeId, TimeSpan arrivalTime)
        {
            await using (var dbConnection = await this.GetOpenDbConnectionAsync())
            {
                var result = new List<ConnectionRoute>();

                await using (var command = dbConnection.CreateCommand())
                {
                    command.CommandText = "SELECT * from ndov.load_connection_routes_with_time(@stop_id, @route_id, @arrival_time) ORDER BY COALESCE(expected_departure_time, aimed_departure_time)";
                    command.Parameters.Add(new NpgsqlParameter("stop_id", stopId));
                    command.Parameters.Add(new NpgsqlParameter("route_id", routeId));
                    // The arrival time is sent as text in TimeSpan's constant format: 8 h 5 min
                    // becomes "08:05:00", while 25 h becomes "1.01:00:00" with a day part.
                    command.Parameters.Add(new NpgsqlParameter("arrival_time", arrivalTime.ToString()));
                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (!reader.HasRows) return result;

                        var mapper = new ConnectionRouteMapper(reader);
                        while (await reader.ReadAsync())
                        {
                            result.Add(mapper.Map(reader));
                        }
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one shape row per sequence value for the vehicle label and route, with both keys
        /// passed through ToDbValue. LoadShapeJourneyStopAsync treats an empty result as no shape.
        /// </summary>
        public async Task<IList<ShapeInfo>> LoadShapeInfoAsync(string vehicleNumber, string routeId)
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<ShapeInfo>();

                await using (var command = dbConnection.CreateCommand())
                {
                    command.CommandText = "select distinct on (sequence) * from ndov.shape_info where vehicle_label = @vehicle_label and route_id = @route_id";
                    command.Parameters.Add(new NpgsqlParameter("vehicle_label", vehicleNumber.ToDbValue()));
                    command.Parameters.Add(new NpgsqlParameter("route_id", routeId.ToDbValue()));
                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (!reader.HasRows) return result;

                        var mapper = new ShapeInfoMapper(reader);
                        while (await reader.ReadAsync())
                        {
                            result.Add(mapper.Map(reader));
                        }
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Reads stops for a vehicle label from the shape_stop_info function. It is called from
        /// LoadShapeJourneyStopAsync, which supplies the rules used to map each row.
        /// </summary>
        private async Task<IList<ShapeStopInfo>> DoLoadShapeStopInfoAsync(string vehicleNumber, IDictionary<string, string> rules)
        {
            await using (var dbConnection = await this.GetOpenNpgsqlDataSourceConnectionAsync())
            {
                var result = new List<ShapeStopInfo>();

                await using (var command = dbConnection.CreateCommand())
                {
                    command.CommandText = "select * from ndov.shape_stop_info(@vehicle_label)";
                    command.Parameters.Add(new NpgsqlParameter("vehicle_label", vehicleNumber.ToDbValue()));
                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (!reader.HasRows) return result;

                        var mapper = new ShapeStopInfoMapper(reader);
                        while (await reader.ReadAsync())
                        {
                            result.Add(mapper.Map(reader, rules));
                        }
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a KV6 batch and the derived vehicle status in one transaction. Rows stream into
        /// kv6_pos_info, with conflicts resolved on the DTO primary keys, and the AfterUpsert step
        /// then upserts vehicle_status on the same connection and transaction. The commit is
        /// reached only after both steps finish. An exception before it leaves the transaction
        /// uncommitted, and disposing it rolls back both writes.
        /// </summary>
        public async Task AddOrUpdateKv6InfoListAsync(IList<Kv6PosInfo> posInfoList, string version)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await using var transaction = await connection.BeginTransactionAsync();
            // Latitude and longitude are configured to keep stored values when the incoming value
            // is null and to update only when changed, and lastUpdate is left out of the written
            // columns. StreamKv6List feeds the rows.
            await new BulkUpsertBuilder<Kv6PosInfoDto>(connection)
                .UseTransaction(transaction)
                .Schema(SchemaName)
                .Table("kv6_pos_info")
                .OnConflict(Kv6PosInfoDto.PrimaryKeys)
                .PreserveExistingWhenNull("latitude", "longitude")
                .UpdateOnlyWhenChanged("latitude", "longitude")
                .ExcludeColumns("lastUpdate")
                .AfterUpsert(async (conn, tx) =>
                {
                    // vehicle_status is fed from kv6_pos_info_stage, with "timestamp" named as the
                    // ordering column and older rows set to keep the existing values. is_active is
                    // computed in SQL: message types END, CANCEL, PLANNED and PRESTART give false.
                    // Any other type gives true, including null, which matches no IN entry and
                    // falls to ELSE.
                    await new BulkUpsertBuilder<VehicleStatus>(conn)
                        .UseTransaction(tx)
                        .Schema(SchemaName)
                        .Table("vehicle_status")
                        .OnConflict("vehicle_number")
                        .WithLatestSource("kv6_pos_info_stage", "\"timestamp\"")
                        .WithComputedColumn("is_active",
                            @"CASE WHEN message_type IN ('END','CANCEL','PLANNED','PRESTART') THEN FALSE ELSE TRUE END")
                        .PreserveExistingWhenOlder()
                        .PreserveExistingWhenNull("latitude", "longitude")
                        .UpdateOnlyWhenChanged("latitude", "longitude")
                        .ExecuteUpsertOnlyAsync();
                })
                .ExecuteAsync(StreamKv6List(posInfoList, version));
            // The commit follows the whole chain; if it is left out, both upserts are discarded
            // when the transaction is disposed.
            await transaction.CommitAsync();
        }

        /// <summary>
        /// Upserts a KV8 batch in one transaction, conflicting on the DTO primary keys and leaving
        /// lastUpdate out of the written columns. Unlike the KV6 path, no rows are filtered out and
        /// no follow-up table is written.
        /// </summary>
        public async Task AddOrUpdateKv8DatedPassTimesAsync(IList<Kv8DatedPassTime> datedPassTimes)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await using var transaction = await connection.BeginTransactionAsync();
            await new BulkUpsertBuilder<Kv8DatedPassTimeDto>(connection)
                .UseTransaction(transaction)
                .Schema(SchemaName)
                .Table("kv8_dated_pass_time")
                .OnConflict(Kv8DatedPassTimeDto.PrimaryKeys)
                .ExcludeColumns("lastUpdate")
                .ExecuteAsync(StreamKv8List(datedPassTimes));
            await transaction.CommitAsync();
        }

        /// <summary>
        /// Upserts a single agency row keyed on the id column, with no surrounding transaction.
        /// </summary>
        public async Task AddOrUpdateAgencyAsync(Agency agency)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await connection.AddOrUpdateAsync(agency, SchemaName, "agency", "id");
        }
        
        /// <summary>
        /// Concession has no DbSet or model mapping in this context, and this loader is its only
        /// writer here. The list goes through ToAsyncEnumerable because the builder consumes an
        /// async stream.
        /// </summary>
        public async Task AddOrUpdateConcessionsAsync(IList<Concession> concessions)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<Concession>(connection)
                .Schema(SchemaName)
                .Table("concession")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(concessions.ToAsyncEnumerable());
        }

        /// <summary>
        /// Same replace-all load for lines, fed from a plain list rather than from the timetable
        /// data objects.
        /// </summary>
        public async Task AddOrUpdateLinesAsync(IList<Line> lines)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<Line>(connection)
                .Schema(SchemaName)
                .Table("line")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(lines.ToAsyncEnumerable());
        }

        /// <summary>
        /// Routes are projected from the data objects by ToRoutes. Each loader below is a separate
        /// call with its own connection, so a failure in one leaves tables already loaded by
        /// earlier calls untouched.
        /// </summary>
        public async Task AddOrUpdateRoutesAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            // The timetable loaders below each truncate their table and refill it from the data
            // objects, with no transaction around them, so readers may see an empty table
            // while a load runs.
            await new BulkInsertBuilder<Route>(connection)
                .Schema(SchemaName)
                .Table("route")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToRoutes());
        }

        /// <summary>
        /// Stop rows are projected by ToStops and loaded the same way.
        /// </summary>
        public async Task AddOrUpdateStopsAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<Stop>(connection)
                .Schema(SchemaName)
                .Table("stop")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToStops());
        }
        
        /// <summary>
        /// Block rows are projected by ToBlocks and loaded the same way.
        /// </summary>
        public async Task AddOrUpdateBlocksAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<Block>(connection)
                .Schema(SchemaName)
                .Table("block")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToBlocks());
        }

        /// <summary>
        /// VehicleType has no DbSet or model mapping here; this loader is its only writer in this
        /// context.
        /// </summary>
        public async Task AddOrUpdateVehicleTypesAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<VehicleType>(connection)
                .Schema(SchemaName)
                .Table("vehicle_type")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToVehicleTypes());
        }
        
        /// <summary>
        /// Journey rows are projected by ToJourneys and loaded the same way.
        /// </summary>
        public async Task AddOrUpdateJourneysAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<Journey>(connection)
                .Schema(SchemaName)
                .Table("journey")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToJourneys());
        }

        /// <summary>
        /// JourneyPattern rows are projected by ToJourneyPatterns and loaded the same way.
        /// </summary>
        public async Task AddOrUpdateJourneyPatternsAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<JourneyPattern>(connection)
                .Schema(SchemaName)
                .Table("journey_pattern")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToJourneyPatterns());
        }
        
        /// <summary>
        /// DestinationDisplay rows are projected by ToDestinationDisplays and loaded the same way.
        /// </summary>
        public async Task AddOrUpdateDestinationDisplaysAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<DestinationDisplay>(connection)
                .Schema(SchemaName)
                .Table("destination_display")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToDestinationDisplays());
        }

        /// <summary>
        /// Shape rows are projected by ToShapes and loaded the same way.
        /// </summary>
        public async Task AddOrUpdateShapesAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<Shape>(connection)
                .Schema(SchemaName)
                .Table("shape")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToShapes());
        }
        
        /// <summary>
        /// StopTime rows are projected by ToStopTimes and loaded the same way; the model keys them
        /// on (TripId, StopSequence).
        /// </summary>
        public async Task AddOrUpdateStopTimesAsync(IReadOnlyList<DataObjects> dataObjects)
        {
            await using var connection = await this.GetOpenNpgsqlDataSourceConnectionAsync();
            await new BulkInsertBuilder<StopTime>(connection)
                .Schema(SchemaName)
                .Table("stop_time")
                .DirectCopy()
                .RunTruncate()
                .ExecuteAsync(dataObjects.ToStopTimes());
        }
        
        /// <summary>
        /// Converts KV6 messages lazily as the bulk builder pulls them, stamping each DTO with the
        /// given version. Messages with a null, empty or whitespace vehicle number are skipped, so
        /// a batch containing only such messages writes no kv6_pos_info rows.
        /// </summary>
        private static async IAsyncEnumerable<Kv6PosInfoDto> StreamKv6List(IList<Kv6PosInfo> posInfoList, string version)
        {
            foreach (var posInfo in posInfoList)
            {
                if (string.IsNullOrWhiteSpace(posInfo.VehicleNumber))
                    continue;

                yield return posInfo.ToKv6PosInfoDto(version);
            }
        }

        /// <summary>
        /// Converts every KV8 pass time lazily, in list order and with no filtering. A conversion
        /// failure surfaces inside the upsert, before the commit, so the whole batch rolls back.
        /// </summary>
        private static async IAsyncEnumerable<Kv8DatedPassTimeDto> StreamKv8List(IList<Kv8DatedPassTime> datedPassTimeList)
        {
            foreach (var pt in datedPassTimeList)
            {
                yield return pt.ToKv8DatedPassTimeDto();
            }
        }
    }
}
