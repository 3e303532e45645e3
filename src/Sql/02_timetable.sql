-- Timetable, filled from NeTEx by the Save...Async methods (truncate, then copy). route.id is the
-- line planning number, stop.user_stop_code the stop_id and journey.journey_number the trip_id
-- of the reads; stop_time.trip_id is journey.id.

CREATE TABLE IF NOT EXISTS ndov.agency (
    id text PRIMARY KEY,
    name text NOT NULL
);

CREATE TABLE IF NOT EXISTS ndov.concession (
    id text PRIMARY KEY,
    name text NOT NULL,
    agency_id text NOT NULL
);

CREATE TABLE IF NOT EXISTS ndov.line (
    id text PRIMARY KEY,
    agency_id text NOT NULL,
    public_number text NOT NULL,
    name text NOT NULL
);

CREATE TABLE IF NOT EXISTS ndov.route (
    id text PRIMARY KEY,
    agency_id text NOT NULL,
    short_name text NOT NULL,
    long_name text NOT NULL,
    type text NOT NULL,
    color text,
    text_color text
);

CREATE TABLE IF NOT EXISTS ndov.stop (
    id text PRIMARY KEY,
    user_stop_code text NOT NULL,
    name text NOT NULL,
    latitude double precision NOT NULL,
    longitude double precision NOT NULL,
    version integer NOT NULL
);

CREATE INDEX IF NOT EXISTS stop_user_stop_code ON ndov.stop (user_stop_code, version);

CREATE TABLE IF NOT EXISTS ndov.block (
    id text PRIMARY KEY,
    name text NOT NULL
);

CREATE TABLE IF NOT EXISTS ndov.vehicle_type (
    id text PRIMARY KEY,
    name text NOT NULL,
    short_name text,
    description text
);

CREATE TABLE IF NOT EXISTS ndov.journey (
    id text PRIMARY KEY,
    journey_number text NOT NULL,
    line_planning_number text NOT NULL,
    agency_id text NOT NULL,
    journey_pattern_id text NOT NULL,
    block_id text,
    vehicle_type_id text
);

CREATE INDEX IF NOT EXISTS journey_number ON ndov.journey (agency_id, line_planning_number, journey_number);

CREATE TABLE IF NOT EXISTS ndov.journey_pattern (
    id text PRIMARY KEY,
    route_id text NOT NULL,
    direction text NOT NULL,
    destination_display_id text
);

CREATE TABLE IF NOT EXISTS ndov.destination_display (
    id text PRIMARY KEY,
    name text NOT NULL,
    front_text text NOT NULL
);

CREATE TABLE IF NOT EXISTS ndov.shape (
    id text NOT NULL,
    sequence integer NOT NULL,
    latitude double precision NOT NULL,
    longitude double precision NOT NULL,
    distance_traveled double precision NOT NULL,
    PRIMARY KEY (id, sequence)
);

CREATE TABLE IF NOT EXISTS ndov.stop_time (
    trip_id text NOT NULL,
    stop_sequence integer NOT NULL,
    stop_id text NOT NULL,
    arrival_time interval NOT NULL,
    departure_time interval NOT NULL,
    shape_dist_traveled double precision,
    PRIMARY KEY (trip_id, stop_sequence)
);
