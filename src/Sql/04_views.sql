-- What the reads query: ids as the read code joins them (route_id = line planning number,
-- trip_id = journey number, stop_id = user stop code, agency_id = data owner code). The
-- materialized views are refreshed, in this order, by RunInitialScriptsAsync; each has the unique
-- index that REFRESH ... CONCURRENTLY needs.

-- The newest version of each stop.
CREATE OR REPLACE VIEW ndov.current_stop AS
SELECT DISTINCT ON (user_stop_code) id, user_stop_code, name, latitude, longitude, version
FROM ndov.stop
ORDER BY user_stop_code, version DESC;

CREATE MATERIALIZED VIEW IF NOT EXISTS ndov.trip_stop_info AS
SELECT j.id AS journey_id, j.journey_number, j.line_planning_number, j.agency_id, st.stop_sequence, st.stop_id,
       coalesce(s.name, st.stop_id) AS stop_name, st.arrival_time, st.departure_time, st.shape_dist_traveled,
       coalesce(jp.direction, '') AS direction
FROM ndov.stop_time st
JOIN ndov.journey j ON j.id = st.trip_id
LEFT JOIN ndov.journey_pattern jp ON jp.id = j.journey_pattern_id
LEFT JOIN ndov.current_stop s ON s.user_stop_code = st.stop_id;

CREATE UNIQUE INDEX IF NOT EXISTS trip_stop_info_key ON ndov.trip_stop_info (journey_id, stop_sequence);

-- The last stop of each journey, per line.
CREATE MATERIALIZED VIEW IF NOT EXISTS ndov.route_destinations AS
SELECT DISTINCT ON (journey_id) journey_id, line_planning_number AS planning_number, journey_number, stop_id, stop_name
FROM ndov.trip_stop_info
ORDER BY journey_id, stop_sequence DESC;

CREATE UNIQUE INDEX IF NOT EXISTS route_destinations_key ON ndov.route_destinations (journey_id);

CREATE MATERIALIZED VIEW IF NOT EXISTS ndov.trip_stops_with_destinations AS
SELECT t.journey_id, t.stop_id, t.stop_sequence, t.stop_name, t.direction
FROM ndov.trip_stop_info t
JOIN ndov.route_destinations d ON d.journey_id = t.journey_id;

CREATE UNIQUE INDEX IF NOT EXISTS trip_stops_with_destinations_key ON ndov.trip_stops_with_destinations (journey_id, stop_sequence);

-- Each vehicle with the journey of its last message and the sequence of the stop it named.
CREATE OR REPLACE VIEW ndov.vehicle_trip AS
SELECT vs.*, j.id AS journey_id, j.journey_pattern_id,
       (SELECT min(st.stop_sequence) FROM ndov.stop_time st WHERE st.trip_id = j.id AND st.stop_id = vs.user_stop_code) AS current_sequence
FROM ndov.vehicle_status vs
JOIN ndov.journey j ON j.agency_id = vs.data_owner_code AND j.line_planning_number = vs.line_planning_number
                   AND j.journey_number = vs.journey_number::text;

CREATE OR REPLACE VIEW ndov.vehicle_position_active AS
SELECT vs.data_owner_code AS agency_id, vs.vehicle_number, vs.latitude, vs.longitude, vs."timestamp" AS vehicle_timestamp,
       vs.is_active, vs.journey_number::text AS trip_id, vs.line_planning_number AS route_id, r.type AS route_type,
       vs.user_stop_code AS stop_id
FROM ndov.vehicle_status vs
LEFT JOIN ndov.route r ON r.id = vs.line_planning_number
WHERE vs.is_active;

-- The shape points of the journey each vehicle is on.
CREATE OR REPLACE VIEW ndov.shape_info AS
SELECT v.vehicle_number AS vehicle_label, v.line_planning_number AS route_id, sh.sequence, v.data_owner_code AS agency_id,
       v.journey_number::text AS trip_id, sh.latitude, sh.longitude, sh.distance_traveled
FROM ndov.vehicle_trip v
JOIN ndov.shape sh ON sh.id = v.journey_pattern_id;
