-- Functions the reads call. Dates read as local wall-clock time are timestamps without time zone:
-- the operating day plus the time past midnight; the feeds are Dutch, so message times are
-- given in Europe/Amsterdam.

-- Whether a vehicle whose last message named the stop at current_sequence has left the stop at
-- stop_sequence.
CREATE OR REPLACE FUNCTION ndov.has_passed(stop_sequence integer, current_sequence integer, message_type text)
RETURNS boolean LANGUAGE sql IMMUTABLE AS $$
    SELECT coalesce(message_type = 'END' OR stop_sequence < current_sequence
                    OR (stop_sequence = current_sequence AND message_type NOT IN ('INIT', 'DELAY', 'ARRIVAL', 'ONSTOP')), false)
$$;

CREATE OR REPLACE FUNCTION ndov.shape_stop_info(p_vehicle_label text)
RETURNS TABLE (stop_id text, stop_name text, stop_sequence integer, stop_latitude double precision,
               stop_longitude double precision, has_passed boolean)
LANGUAGE sql STABLE AS $$
    SELECT t.stop_id, t.stop_name, t.stop_sequence, s.latitude, s.longitude,
           ndov.has_passed(t.stop_sequence, v.current_sequence, v.message_type)
    FROM ndov.vehicle_trip v
    JOIN ndov.trip_stop_info t ON t.journey_id = v.journey_id
    JOIN ndov.current_stop s ON s.user_stop_code = t.stop_id
    WHERE v.vehicle_number = p_vehicle_label
    ORDER BY t.stop_sequence
$$;

-- For each other line at the stop, its next departure at or after the arrival time (text such as
-- '08:15:00'), with today's expected times and delays in seconds from KV8 when known.
CREATE OR REPLACE FUNCTION ndov.load_connection_routes_with_time(p_stop_id text, p_route_id text, p_arrival_time text)
RETURNS TABLE (route_id text, route_name text, route_type text, trip_id text, stop_id text, stop_sequence integer,
               aimed_arrival_time interval, expected_arrival_time interval, arrival_delay integer,
               aimed_departure_time interval, expected_departure_time interval, departure_delay integer)
LANGUAGE sql STABLE AS $$
    SELECT DISTINCT ON (t.line_planning_number)
           t.line_planning_number, coalesce(r.long_name, ''), coalesce(r.type, ''), t.journey_number, t.stop_id, t.stop_sequence,
           t.arrival_time, p.expected_arrival_time, extract(epoch FROM p.expected_arrival_time - t.arrival_time)::integer,
           t.departure_time, p.expected_departure_time, extract(epoch FROM p.expected_departure_time - t.departure_time)::integer
    FROM ndov.trip_stop_info t
    LEFT JOIN ndov.route r ON r.id = t.line_planning_number
    LEFT JOIN ndov.kv8_dated_pass_time p
           ON p.data_owner_code = t.agency_id AND p.operation_date = (now() AT TIME ZONE 'Europe/Amsterdam')::date
          AND p.line_planning_number = t.line_planning_number AND p.journey_number::text = t.journey_number
          AND p.user_stop_code = t.stop_id AND p.user_stop_order_number = t.stop_sequence
    WHERE t.stop_id = p_stop_id AND t.line_planning_number <> p_route_id AND t.departure_time >= p_arrival_time::interval
      AND EXISTS (SELECT 1 FROM ndov.trip_stop_info n WHERE n.journey_id = t.journey_id AND n.stop_sequence > t.stop_sequence)
    ORDER BY t.line_planning_number, t.departure_time
$$;

-- The stops of the trip the vehicle is on, on its operating day: aimed times from the timetable,
-- expected times from KV8 or else the vehicle's punctuality, recorded_departure_date once the stop
-- is left, and the status of the vehicle's last message; stop_id, when given, limits it to that
-- stop.
CREATE OR REPLACE FUNCTION ndov.load_stop_monitoring(p_agency_id text, p_vehicle_label text, p_trip_id text, p_stop_id text)
RETURNS TABLE (trip_id text, route_id text, route_name text, route_color text, stop_schedule_relationship text,
               trip_start_date timestamp, destination_name text, trip_headsign text, stop_id text, stop_name text,
               platform_name text, stop_latitude double precision, stop_longitude double precision, stop_sequence integer,
               recorded_at timestamp, effective_arrival_date timestamp, expected_departure_date timestamp,
               aimed_arrival_date timestamp, aimed_departure_date timestamp, vehicle_label text, vehicle_type_name text,
               vehicle_type_short_name text, vehicle_type_description text, transport_mode text, current_stop_id text,
               current_status text, position_latitude double precision, position_longitude double precision,
               punctuality integer, agency_id text, is_cancelled boolean, version text, pattern_id text, block_id text,
               route_type text, direction text, shape_dist_traveled double precision, origin_stop_id text,
               origin_stop_name text, origin_stop_sequence integer, origin_arrival_date timestamp,
               origin_departure_date timestamp, destination_stop_id text, destination_stop_name text,
               destination_stop_sequence integer, destination_arrival_date timestamp,
               destination_departure_date timestamp, recorded_departure_date timestamp)
LANGUAGE sql STABLE AS $$
    SELECT * FROM (
        SELECT t.journey_number, t.line_planning_number, coalesce(r.long_name, ''), coalesce(r.color, ''),
               CASE WHEN p.trip_stop_status = 'CANCEL' THEN 'SKIPPED' ELSE 'SCHEDULED' END,
               v.operating_day + first_value(t.departure_time) OVER trip, coalesce(d.front_text, ''), d.front_text,
               t.stop_id, t.stop_name, NULL::text, s.latitude, s.longitude, t.stop_sequence,
               (v."timestamp" AT TIME ZONE 'Europe/Amsterdam')::timestamp,
               v.operating_day + coalesce(p.expected_arrival_time, t.arrival_time + delay.value),
               v.operating_day + coalesce(p.expected_departure_time, t.departure_time + delay.value),
               v.operating_day + t.arrival_time, v.operating_day + t.departure_time,
               v.vehicle_number, vt.name, vt.short_name, vt.description, r.type, v.user_stop_code,
               coalesce(v.message_type, 'UNKNOWN'), v.latitude, v.longitude, coalesce(v.punctuality, 0),
               v.data_owner_code, coalesce(p.trip_stop_status = 'CANCEL', false), v.version, j.journey_pattern_id,
               coalesce(j.block_id, ''), coalesce(r.type, ''), t.direction, t.shape_dist_traveled,
               first_value(t.stop_id) OVER trip, first_value(t.stop_name) OVER trip, first_value(t.stop_sequence) OVER trip,
               v.operating_day + first_value(t.arrival_time) OVER trip, v.operating_day + first_value(t.departure_time) OVER trip,
               last_value(t.stop_id) OVER trip, last_value(t.stop_name) OVER trip, last_value(t.stop_sequence) OVER trip,
               v.operating_day + last_value(t.arrival_time) OVER trip, v.operating_day + last_value(t.departure_time) OVER trip,
               CASE WHEN p.recorded_departure_time IS NOT NULL THEN v.operating_day + p.recorded_departure_time
                    WHEN ndov.has_passed(t.stop_sequence, v.current_sequence, v.message_type)
                    THEN v.operating_day + t.departure_time + delay.value END
        FROM ndov.vehicle_trip v
        CROSS JOIN LATERAL (SELECT make_interval(secs => coalesce(v.punctuality, 0))) AS delay(value)
        JOIN ndov.journey j ON j.id = v.journey_id
        JOIN ndov.trip_stop_info t ON t.journey_id = v.journey_id
        JOIN ndov.current_stop s ON s.user_stop_code = t.stop_id
        LEFT JOIN ndov.route r ON r.id = j.line_planning_number
        LEFT JOIN ndov.journey_pattern jp ON jp.id = j.journey_pattern_id
        LEFT JOIN ndov.destination_display d ON d.id = jp.destination_display_id
        LEFT JOIN ndov.vehicle_type vt ON vt.id = j.vehicle_type_id
        LEFT JOIN ndov.kv8_dated_pass_time p
               ON p.data_owner_code = v.data_owner_code AND p.operation_date = v.operating_day
              AND p.line_planning_number = v.line_planning_number AND p.journey_number = v.journey_number
              AND p.user_stop_code = t.stop_id AND p.user_stop_order_number = t.stop_sequence
        WHERE v.data_owner_code = p_agency_id AND v.vehicle_number = p_vehicle_label AND v.journey_number::text = p_trip_id
        WINDOW trip AS (ORDER BY t.stop_sequence ROWS BETWEEN UNBOUNDED PRECEDING AND UNBOUNDED FOLLOWING)
    ) AS stops
    WHERE p_stop_id IS NULL OR stops.stop_id = p_stop_id
    ORDER BY stops.stop_sequence
$$;
