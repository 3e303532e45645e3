-- What CleanupOldDataAsync trims. The link tables follow their messages and deal statuses, so
-- its deletes run in the order it writes them.

CREATE TABLE IF NOT EXISTS ndov.elevator_deal_status_logs (
    id bigserial PRIMARY KEY,
    log_date_time timestamptz NOT NULL
);

CREATE TABLE IF NOT EXISTS ndov.elevator_dealstatus (
    id bigserial PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS ndov.elevator_extended_dealstatus (
    id bigserial PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS ndov.unitmessage (
    id bigserial PRIMARY KEY,
    received timestamptz NOT NULL
);

CREATE TABLE IF NOT EXISTS ndov.unitmessage_elevator_dealstatus (
    unitmessage_id bigint NOT NULL REFERENCES ndov.unitmessage ON DELETE CASCADE,
    elevator_dealstatus_id bigint NOT NULL REFERENCES ndov.elevator_dealstatus ON DELETE CASCADE,
    PRIMARY KEY (unitmessage_id, elevator_dealstatus_id)
);

CREATE TABLE IF NOT EXISTS ndov.unitmessage_elevator_extended_dealstatus (
    unitmessage_id bigint NOT NULL REFERENCES ndov.unitmessage ON DELETE CASCADE,
    elevator_extended_dealstatus_id bigint NOT NULL REFERENCES ndov.elevator_extended_dealstatus ON DELETE CASCADE,
    PRIMARY KEY (unitmessage_id, elevator_extended_dealstatus_id)
);

-- Drops every partition of an ndov table whose range ends on or before the date.
CREATE OR REPLACE PROCEDURE ndov.drop_partitions_older_than(cutoff date)
LANGUAGE plpgsql AS $$
DECLARE
    partition record;
BEGIN
    FOR partition IN
        SELECT c.oid::regclass AS name, substring(pg_get_expr(c.relpartbound, c.oid) FROM 'TO \(''([^'']+)''\)') AS upper_bound
        FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
        WHERE n.nspname = 'ndov' AND c.relispartition
    LOOP
        IF partition.upper_bound::date <= cutoff THEN
            EXECUTE format('DROP TABLE %s', partition.name);
        END IF;
    END LOOP;
END $$;
