-- The project database (SQLite).
-- Registered design files: each belongs to a rail point and has a civil type (an EBDEnum.CivilTypes name).
create table nav_file (code text, rail_point_code text, civil_type text, file_name text);
create table route (route_code text primary key, route_name text);
-- The site table (站址管理表): altitude 9999 means none; site_area is "length/width" or empty.
create table comm_bstation (bstation_code text primary key, bstation_no text, rail_point_code text, route_code text,
  station text, offset_distance real not null default 0, angle_with_route real not null default 0,
  altitude real not null default 9999, relative_altitude real not null default 0, site_area text,
  door_side integer not null default 0, door_type text);
-- Equipment sets of a station at x, y of its site; x or y 9999 marks a tower.
create table comm_bstation_set (set_code text primary key, bstation_code text, set_no text, set_base text,
  set_model text, x real, y real, rotation real not null default 0);
create table comm_tower (set_code text primary key, base_type text, tower_type text, site_area text,
  door_side integer not null default 0, door_type text, station text, offset_distance real not null default 0,
  angle_with_route real not null default 0, altitude real not null default 9999, relative_altitude real not null default 0);
